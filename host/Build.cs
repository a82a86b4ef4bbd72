// The host's helpers for making the scenes' objects: the inspector's part of the engine assets.
using System;
using UnityEngine;
using UnityEngine.UI;

static class Build
{
    /// <summary>A new object under parent (null: a scene root), active or not.</summary>
    public static GameObject Obj(string name, Transform parent = null, bool active = true, bool ui = false)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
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
        Anim(b.gameObject, Clip("ButtonChoosed", 0.5f));
        return b;
    }
}
