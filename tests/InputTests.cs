using System.Collections.Generic;
using Collision;
using Input;
using Scene;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class InputTests
{
    // Space and the left button pressed with the mouse at (100,100) and the wheel turned, both released a frame later.
    const string Log = "0:32:d~0:510:d~1:32:u~1:510:u.0:100:100.0:(0, 1)";

    static readonly string[] Heard =
    {
        "key 32 DOWN", "key 510 DOWN", "START PRESSED", "SPACE PRESSED", "wheel (0, 1)", "START RELEASED", "SPACE RELEASED",
    };

    // START is bound to the space key by Data/actions; SPACE is built in. The MAIN_MENU listener is outside the active group.
    static List<string> Listen()
    {
        var heard = new List<string>();
        InputMgr mgr = InputMgr.Instance;
        foreach (InputState state in new[] { InputState.PRESSED, InputState.RELEASED })
        {
            mgr.addInputActionListener(InputAction.START, state, InputGroup.ALL_GROUPS, (a, s) => { heard.Add("START " + s.name_); return true; });
            mgr.addInputActionListener(InputAction.SPACE, state, InputGroup.ALL_GROUPS, (a, s) => { heard.Add("SPACE " + s.name_); return true; });
            mgr.addInputActionListener(InputAction.SPACE, state, InputGroup.MAIN_MENU.flag_, (a, s) => { heard.Add("menu"); return true; });
        }
        mgr.addKeyboardInputListener(InputState.PRESSED, InputGroup.ALL_GROUPS, (k, s) => { heard.Add("key " + k + " " + s.name_); return true; });
        mgr.addMouseWheelListener(InputGroup.ALL_GROUPS, d => { heard.Add("wheel " + Math.Vector2Util.ToString(d)); return true; });
        return heard;
    }

    [Fact] public void LiveInputIsRecorded() => Isolated.Run(typeof(InputTests), nameof(LiveInputIsRecordedBody));

    static void LiveInputIsRecordedBody()
    {
        Isolated.StartScene();
        InputMgr mgr = InputMgr.Instance;
        mgr.init(10, true);
        List<string> heard = Listen();
        UnityEngine.Input.mousePosition = new Vector3(100, 220);
        Player.SendEvent(new Event { type = EventType.KeyDown, keyCode = KeyCode.Space });
        Player.SendEvent(new Event { type = EventType.MouseDown, button = 0 });
        Player.SendEvent(new Event { type = EventType.ScrollWheel, delta = new Vector2(0, 1) });
        mgr.update(0.016f);
        Assert.Equal(new Vector2(100, 100), mgr.getMousePosition());
        Assert.Same(InputState.PRESSED, mgr.getLeftMouseState());
        Player.SendEvent(new Event { type = EventType.KeyUp, keyCode = KeyCode.Space });
        Player.SendEvent(new Event { type = EventType.MouseUp, button = 0 });
        mgr.update(0.016f);
        Assert.Same(InputState.RELEASED, mgr.getLeftMouseState());
        mgr.update(0.016f);
        Assert.Same(InputState.UP, mgr.getLeftMouseState());
        Assert.Equal(Heard, heard);
        Assert.Equal(Log, mgr.exportInputLog());
    }

    [Fact] public void LogIsReplayed() => Isolated.Run(typeof(InputTests), nameof(LogIsReplayedBody));

    static void LogIsReplayedBody()
    {
        Isolated.StartScene();
        InputMgr mgr = InputMgr.Instance;
        mgr.init(10, true, Log);
        List<string> heard = Listen();
        for (int i = 0; i < 3; i++) mgr.update(0.016f);
        Assert.Equal(Heard, heard);
        Assert.Equal(new Vector2(100, 100), mgr.getMousePosition());
        Assert.Equal(Log, mgr.exportInputLog());
    }

    [Fact] public void InteractiveObjectsAreClickedAndHovered() => Isolated.Run(typeof(InputTests), nameof(InteractiveObjectsAreClickedAndHoveredBody));

    static void InteractiveObjectsAreClickedAndHoveredBody()
    {
        Isolated.StartScene();
        SceneMgr.Instance.showViewport(ViewportType.MENU);
        InputMgr mgr = InputMgr.Instance;
        mgr.init();
        var calls = new List<string>();
        // The top button stops the search, so the one under it never hears the mouse.
        var top = new InteractiveObject(new CollisionCircle(new Vector2(100, 100), 10), SceneType.MENU, ZGroup.DEFAULT, 1, InputGroup.ALL_GROUPS, false,
            () => calls.Add("click"), () => calls.Add("hover"), () => calls.Add("out"), () => calls.Add("down"), null, () => calls.Add("released"));
        var under = new InteractiveObject(new CollisionCircle(new Vector2(100, 100), 10), SceneType.MENU, ZGroup.DEFAULT, 0, InputGroup.ALL_GROUPS, true,
            () => calls.Add("under"), () => calls.Add("under"));
        mgr.addInteractiveObject(under);
        mgr.addInteractiveObject(top);
        UnityEngine.Input.mousePosition = new Vector3(100, 215);
        Player.SendEvent(new Event { type = EventType.MouseDown, button = 0 });
        mgr.update(0.016f);
        mgr.update(0.016f);
        Player.SendEvent(new Event { type = EventType.MouseUp, button = 0 });
        mgr.update(0.016f);
        mgr.update(0.016f);
        UnityEngine.Input.mousePosition = new Vector3(200, 215);
        mgr.update(0.016f);
        mgr.update(0.016f);
        Assert.Equal(new[] { "click", "down", "released", "hover", "out" }, calls);
    }
}
