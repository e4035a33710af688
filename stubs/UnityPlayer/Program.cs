// Stand-in for the Unity player (Unity is not available here): builds the start scene's objects
// with the fields the scene sets, then runs frames with a fixed time step and prints what is on
// screen once a second, until the engine has run for a few seconds. Then, as a player would, it
// clicks a map on the menu (the button text given as the argument, "Normal 1" by default) and
// the match's Start button, and runs until the match has ended and the menu is back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

public static class UnityPlayer
{
    // The project's own layers, one per scene type, after Unity's built-in ones.
    static readonly string[] Layers = { "MAIN", "MENU", "OVERLAY", "WINDOWS", "COMBAT", "WORLD_MAP", "WORLD_MAP_HUD", "COVER" };
    const float EngineSeconds = 3f;
    const int MaxFrames = 60 * 60;

    public static int Main(string[] args)
    {
        string map = args.Length > 0 ? args[0] : "Normal 1";
        LoadingLoop loop = BuildStartScene();
        Player.SceneLoaded += name => Console.WriteLine("scene " + name + " loaded");
        int engineFrames = 0;
        while (engineFrames * Player.FrameTime < EngineSeconds && Player.FrameCount < MaxFrames)
        {
            Step(loop);
            if (EngineState() != null) engineFrames++;
        }
        if (engineFrames == 0)
        {
            Console.WriteLine("The engine did not start.");
            return 1;
        }
        if (!Click(map, loop) || !Click("Start", loop))
        {
            Console.WriteLine("A button to click is missing.");
            return 1;
        }
        while (Game.GameMgr.Instance.getGame() != null && Player.FrameCount < MaxFrames) Step(loop);
        Console.WriteLine(OnScreen(loop));
        return Game.GameMgr.Instance.getGame() == null ? 0 : 1;
    }

    static void Step(LoadingLoop loop)
    {
        Player.Step();
        if (loop != null && Player.FrameCount % 60 == 0) Console.WriteLine(OnScreen(loop));
    }

    // Clicks the live text showing label: the mouse goes to its centre (the 480x320 screen shows
    // the engine's 480x320 area one to one, y down from the top) and the left button goes down
    // and up, a frame each.
    public static bool Click(string label, LoadingLoop loop = null)
    {
        GameObject shown = Player.Objects.FirstOrDefault(go => go.activeSelf && go.GetComponent<TextMesh>() != null && go.GetComponent<TextMesh>().text == label);
        if (shown == null) return false;
        Console.WriteLine("click \"" + label + "\"");
        Vector3 centre = shown.GetComponent<Renderer>().bounds.center;
        UnityEngine.Input.mousePosition = new Vector3(centre.x, Screen.height - centre.y, 0);
        Player.SendEvent(new Event { type = EventType.MouseDown, button = 0 });
        Step(loop);
        Player.SendEvent(new Event { type = EventType.MouseUp, button = 0 });
        Step(loop);
        return true;
    }

    // The start scene: LoadingLoop with the scene names, splash prefab (a renderer), message-log
    // font, debug text and camera (with CameraScale) that the scene sets on it.
    public static LoadingLoop BuildStartScene()
    {
        for (int i = 0; i < Layers.Length; i++) Player.LayerNames[8 + i] = Layers[i];
        var splash = new GameObject("Splash", typeof(MeshRenderer));
        var text = new GameObject("DebugText", typeof(UnityEngine.UI.Text));
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraScale));
        var loop = new GameObject("LoadingLoop").AddComponent<LoadingLoop>();
        Set(loop, "lowResScene_", "MainLowRes");
        Set(loop, "highResScene_", "MainHighRes");
        Set(loop, "mouseInput_", true);
        Set(loop, "splashScreenPrefab_", splash);
        Set(loop, "msgLogFont_", new Font());
        Set(loop, "text_", text.GetComponent<UnityEngine.UI.Text>());
        loop.camera_ = camera;
        return loop;
    }

    // The engine's current state, or null before it starts.
    public static object EngineState()
    {
        MethodInfo current = typeof(Util.StateMachine).GetMethod("getCurrentState", BindingFlags.Instance | BindingFlags.NonPublic);
        return current.Invoke(Glitch.Engine.Instance, null);
    }

    static string OnScreen(LoadingLoop loop)
    {
        var texts = new List<string>();
        foreach (GameObject go in Player.Objects)
        {
            TextMesh mesh = go.GetComponent<TextMesh>();
            if (go.activeSelf && mesh != null && mesh.text.Length > 0 && mesh.color.a > 0) texts.Add("\"" + mesh.text + "\"");
        }
        GameObject splash = GameObject.Find("Splash(Clone)");
        object state = EngineState();
        return string.Format("{0,4:0.0}s  splash {1}  debug \"{2}\"  state {3}  texts {4}",
            Player.FrameCount * Player.FrameTime,
            splash ? splash.GetComponent<Renderer>().material.color.a.ToString("0.00") : "-",
            ((UnityEngine.UI.Text)Get(loop, "text_")).text.Replace("\n", " | "),
            state == null ? "-" : state.GetType().Name,
            string.Join(" ", texts));
    }

    // As Unity sets a behaviour's serialized fields from the scene.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    static object Get(object target, string field) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
}
