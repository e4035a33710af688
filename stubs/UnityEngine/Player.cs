// Stand-in for the Unity player's frame loop, driven by the host (Unity is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    // What the Unity player would do each frame, called by a host or a test:
    //   Player.Step() runs one frame: Time.deltaTime = FrameTime, the audio clock advances, pending
    //   Starts run, then Update on every running behaviour, then coroutines resume, then
    //   asynchronous operations (scene loads, Resources.LoadAsync) advance.
    //   Player.SendEvent(e) delivers one input event: Event.current = e, then OnGUI on every
    //   running behaviour.
    public static class Player
    {
        internal static readonly List<GameObject> objects_ = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours_ = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines_ = new List<Coroutine>();
        internal static readonly List<AsyncOperation> operations_ = new List<AsyncOperation>();

        // The live game objects, for a host that shows what is on screen.
        public static IReadOnlyList<GameObject> Objects => objects_;

        // Seconds per frame used by Step().
        public static float FrameTime { get; set; } = 1f / 60f;

        // Frames stepped so far.
        public static int FrameCount { get; private set; }

        // Frames a SceneManager.LoadSceneAsync takes to finish.
        public static int SceneLoadFrames { get; set; } = 1;

        // Raised with the scene name when a scene load finishes; a host can build the scene's
        // objects here.
        public static event Action<string> SceneLoaded;

        // Directory Resources.Load reads from; null means the first Assets/Resources found in the
        // current directory or one of its parents.
        public static string ResourcesRoot { get; set; }

        // Layer names by index (Unity keeps them in the project settings), for
        // LayerMask.NameToLayer; the host adds the project's own.
        public static readonly string[] LayerNames = new string[32];

        public static void Step() => Step(FrameTime);

        // Exceptions thrown by project code come out of here.
        public static void Step(float deltaTime)
        {
            FrameCount++;
            Time.deltaTime = deltaTime;
            AudioSettings.dspTime += deltaTime;

            foreach (MonoBehaviour mb in behaviours_.ToArray())
            {
                if (!mb.started_ && mb.running)
                {
                    mb.started_ = true;
                    mb.Send("Start");
                }
            }
            foreach (MonoBehaviour mb in behaviours_.ToArray())
            {
                if (mb.started_ && mb.running) mb.Send("Update");
            }
            foreach (Coroutine co in coroutines_.ToArray())
            {
                if (co.alive && co.frame_ != FrameCount && co.ready) co.Resume();
            }
            coroutines_.RemoveAll(co => !co.alive);
            foreach (AsyncOperation op in operations_.ToArray()) op.Tick();
            operations_.RemoveAll(op => op.isDone);
        }

        public static void SendEvent(Event e)
        {
            Event.current = e;
            try
            {
                foreach (MonoBehaviour mb in behaviours_.ToArray())
                {
                    if (mb.running) mb.Send("OnGUI");
                }
            }
            finally
            {
                Event.current = null;
            }
        }

        internal static void OnSceneLoaded(string sceneName) => SceneLoaded?.Invoke(sceneName);
    }
}
