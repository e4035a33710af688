using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Glitch;
using Math;
using Scene;

// Runs a test body in fresh copies of the game and stand-in assemblies. InputMgr, SceneMgr,
// SoundMgr and RagdollMgr are built once per process, as in the player, so each body gets its own.
static class Isolated
{
    static readonly string[] Fresh = { "Assembly-CSharp", "UnityEngine", "UnityEditor", "Tests" };

    public static void Run(Type type, string method)
    {
        var context = new FreshContext();
        try
        {
            context.LoadFromAssemblyName(type.Assembly.GetName()).GetType(type.FullName).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            context.Unload();
        }
    }

    // The engine with a 480x320 screen and mouse input, and the scene manager (the start path's order).
    public static void StartScene()
    {
        Engine.Instance.init(new EngineConstants(new AABBox(480f, 320f), EngineInputMode.MOUSE, 60));
        SceneMgr.Instance.init();
    }

    class FreshContext : AssemblyLoadContext
    {
        public FreshContext() : base(true) { }

        protected override Assembly Load(AssemblyName name) =>
            Array.IndexOf(Fresh, name.Name) < 0 ? null : LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
    }
}
