// The host's helpers for making the scenes' objects: the inspector's part of the engine assets.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game objects and UI widgets that the scene builders need. Obj makes a named object
/// under a parent, with a RectTransform when it is UI; Add and Text put a component on a new UI
/// object; Clip and Anim give an object named animation clips. Button, Mall, Dialog and BuyHint
/// combine these, storing the children they make in the fields of the script they add. Panels made
/// inactive stay hidden until a script activates them.
/// </summary>
static class Build
{
    /// <summary>A new object under parent (null: a scene root), active or not.</summary>
    public static GameObject Obj(string name, Transform parent = null, bool active = true, bool ui = false)
    {
        // The RectTransform is given at creation, because the UI components that Add puts on these
        // objects need one instead of a plain Transform.
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // With worldPositionStays false the child keeps its local position rather than its world
        // position.
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        // Add always makes a UI object, whatever the component is.
        return Obj(name, parent, active, true).AddComponent<T>();
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        Text t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    public static AnimationClip Clip(string name, float length, params (float time, string function, object parameter)[] events)
    {
        // Each (time, function, parameter) tuple becomes one AnimationEvent; with no tuples, as
        // Button passes, the clip has no events.
        return new AnimationClip(name, length, Array.ConvertAll(events, e => new AnimationEvent { time = e.time, functionName = e.function, parameter = e.parameter }));
    }

    /// <summary>An Animation on go with the clips; the first is the default.</summary>
    public static Animation Anim(GameObject go, params AnimationClip[] clips)
    {
        Animation a = go.AddComponent<Animation>();
        foreach (AnimationClip c in clips)
            a.AddClip(c, c.name);
        return a;
    }

    /// <summary>A button with its highlight clip "ButtonChoosed".</summary>
    public static Button Button(string name, Transform parent, bool active = true)
    {
        Button b = Add<Button>(name, parent, active);
        b.gameObject.AddComponent<Image>();
        // PanelHintScript and PaotaiItemBuyHint set this Animation's wrap mode and play it to show
        // which button has focus.
        Anim(b.gameObject, Clip("ButtonChoosed", 0.5f));
        return b;
    }

    /// <summary>A mall panel with Layout/Item1..Item5, each with its Value and Rmb texts.</summary>
    public static T Mall<T>(string name, Transform canvas) where T : MallScript
    {
        // The panel starts inactive, so the MallScript added last gets no OnEnable until something
        // shows the mall.
        GameObject go = Obj(name, canvas, false, true);
        Transform layout = Obj("Layout", go.transform, true, true).transform;
        for (int i = 1; i <= 5; i++)
        {
            Transform item = Obj("Item" + i, layout, true, true).transform;
            Text("Value", item);
            Text("Rmb", item);
        }
        return go.AddComponent<T>();
    }

    /// <summary>The dialog that DoDialogHint fills.</summary>
    public static PanelHintScript Dialog(Transform canvas)
    {
        var dialog = Obj("HintDialog", canvas, false, true).AddComponent<PanelHintScript>();
        dialog.title = Text("DialogTitle", dialog.transform);
        dialog.hint = Text("DialogHint", dialog.transform);
        dialog.sure = Button("Sure", dialog.transform);
        // Each label is a child of its button, so the text and the button move together.
        dialog.sureText = Text("SureText", dialog.sure.transform);
        dialog.cancel = Button("Cancel", dialog.transform);
        dialog.cancelText = Text("CancelText", dialog.cancel.transform);
        return dialog;
    }

    /// <summary>A cannon seat's or slot's buy dialog; its texts are named with the prefix.</summary>
    public static T BuyHint<T>(string prefix, Transform parent) where T : PaotaiSeatBuyHint
    {
        // With prefix "Item" the object is "PaotaiItemBuyHint" and its title is "ItemHintTitle".
        var hint = Obj("Paotai" + prefix + "BuyHint", parent, false, true).AddComponent<T>();
        hint.title = Text(prefix + "HintTitle", hint.transform, "解锁炮台");
        hint.cannonName = Text(prefix + "HintName", hint.transform);
        hint.cannonDesc = Text(prefix + "HintDesc", hint.transform);
        hint.cannonIcon = Add<Image>(prefix + "HintIcon", hint.transform);
        hint.nameIcon = Add<Image>(prefix + "HintNameIcon", hint.transform);
        hint.spend = Text(prefix + "HintSpend", hint.transform);
        // The coin and diamond icons take no prefix; PaotaiItemBuyHint shows only one of them,
        // depending on the currency of the price.
        hint.spentIcon1 = Add<Image>("CoinIcon", hint.transform);
        hint.spentIcon2 = Add<Image>("DiamondIcon", hint.transform);
        hint.sure = Button(prefix + "HintSure", hint.transform);
        hint.sureText = Text(prefix + "HintSureText", hint.sure.transform);
        hint.cancel = Button(prefix + "HintCancel", hint.transform);
        hint.cancelText = Text(prefix + "HintCancelText", hint.cancel.transform);
        return hint;
    }
}
