// The scenes' builders and the prefabs, registered with the engine stand-in.
using UnityEngine;
using UnityEngine.UI;

static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Loading", Loading);
        Engine.RegisterScene("Intro", IntroScene.Build);
        Engine.RegisterScene("Game", GameScene.Build);
        Prefabs.Register();
    }

    /// <summary>LoadingHandler with its bar and tips.</summary>
    static void Loading()
    {
        var handler = Build.Obj("Loading").AddComponent<LoadingHandler>();
        handler.loadingBar = Build.Obj("LoadingBar", handler.transform, true, true);
        handler.loadingTips = Build.Text("LoadingTips", handler.transform);
    }
}
