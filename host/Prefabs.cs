// The prefabs the game loads from Resources: each fish ("fish/<id>"), each formation ("yuzhen/<name>"),
// the gold coin ("gold/1"), and the two effects the Game scene's scripts clone (the energy bullet's
// effect and the money ring of a fish).
using System.Collections.Generic;
using UnityEngine;
using B = global::Build;

static class Prefabs
{
    /// <summary>The formations' members, "fishId,x,y;...", as levels.xml describes them.</summary>
    static readonly Dictionary<string, string> formations = new Dictionary<string, string>
    {
        { "z1", "a1,0,0;a1,-0.8,0.6;a1,-0.8,-0.6;a1,-1.6,1.2;a1,-1.6,-1.2" },
        { "z2", "a2,0.8,0.8;a2,0.8,-0.8;a2,-0.8,0.8;a2,-0.8,-0.8;a3,0,0" },
        { "z3", "a4,0,1.2;a4,0,-1.2;a5,0,0" },
    };

    public static void Register()
    {
        Engine.RegisterPrefab("fish/*", Fish);
        Engine.RegisterPrefab("yuzhen/*", Formation);
        Engine.RegisterPrefab("gold/1", _ => Sprite("Gold", "gold/1"));
        Engine.RegisterPrefab("effect/circleMoney", _ => Sprite("CircleMoney", "effect/circleMoney"));
        Engine.RegisterPrefab("effect/energe", _ =>
        {
            GameObject go = B.Obj("Energe");
            var effect = go.AddComponent<BulletEnerge>();
            effect.loopOne = Audio(go, "energeStay");
            effect.dieOne = Audio(go, "energeDie");
            return go;
        });
    }

    /// <summary>
    /// A fish: Fish, a trigger circle, tag Fish, and its picture (sprite and animator) as a
    /// child's child; FishGenerator.CloneFish adds the shadow under the picture.
    /// </summary>
    static GameObject Fish(string id)
    {
        GameObject go = B.Obj(id);
        go.tag = "Fish";
        go.AddComponent<Fish>();
        var colli = go.AddComponent<CircleCollider2D>();
        colli.isTrigger = true;
        colli.radius = 0.8f;
        GameObject picture = B.Obj("Picture", B.Obj("Body", go.transform).transform);
        picture.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("fish/" + id);
        picture.AddComponent<Animator>();
        return go;
    }

    static GameObject Formation(string name)
    {
        if (!formations.TryGetValue(name, out string members))
            return null;
        GameObject go = B.Obj(name);
        foreach (string member in members.Split(';'))
        {
            string[] m = member.Split(',');
            GameObject fish = Fish(m[0]);
            fish.transform.SetParent(go.transform, false);
            fish.transform.localPosition = new Vector3(float.Parse(m[1]), float.Parse(m[2]));
        }
        return go;
    }

    static GameObject Sprite(string name, string path)
    {
        GameObject go = B.Obj(name);
        go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(path);
        return go;
    }

    /// <summary>A silent sound of the energy effect, off until the bullet turns it on.</summary>
    static AudioSource Audio(GameObject go, string clip)
    {
        AudioSource audio = go.AddComponent<AudioSource>();
        audio.clip = new AudioClip { name = clip };
        audio.enabled = false;
        return audio;
    }
}
