// Stand-in for the Unity player (Unity is not available here): builds the start scene's objects
// with the fields the scene sets, then runs frames with a fixed time step and prints what is on
// screen once a second, until the engine has run for a few seconds.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

public static class UnityPlayer
{
    // The project's own layers, one per scene type, after Unity's built-in ones.
    static readonly string[] Layers = { "MAIN", "MENU", "OVERLAY", "WINDOWS", "COMBAT", "WORLD_MAP", "WORLD_MAP_HUD", "COVER" };
    const float EngineSeconds = 3f;
    const int MaxFrames = 60 * 60;

    public static int Main()
    {
        LoadingLoop loop = BuildStartScene();
        Player.SceneLoaded += name => Console.WriteLine("scene " + name + " loaded");
        int engineFrames = 0;
        while (engineFrames * Player.FrameTime < EngineSeconds && Player.FrameCount < MaxFrames)
        {
            Player.Step();
            if (EngineState() != null) engineFrames++;
            if (Player.FrameCount % 60 == 0) Console.WriteLine(OnScreen(loop));
        }
        if (engineFrames > 0) return 0;
        Console.WriteLine("The engine did not start.");
        return 1;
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
