using System.Collections.Generic;
using Collision;
using Input;
using Scene;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("Engine")]
public class InputTests
{
    // InputMgr.init runs once per process, on the start path, as in the player.
    public InputTests()
    {
        Stage.Up();
        InputMgr.Instance.setInputActionListenerGroup(InputGroup.DEFAULT);
    }

    // Space and the left button pressed in frame s with the mouse at (100,100) and the wheel turned, both released a frame later.
    static string Log(int s, string moves = "") => $"{s}:32:d~{s}:511:d~{s + 1}:32:u~{s + 1}:511:u.{s}:100:100{moves}.{s}:(0, 1)";

    static readonly string[] Heard =
    {
        "key 32 DOWN", "key 511 DOWN", "START PRESSED", "SPACE PRESSED", "wheel (0, 1)", "START RELEASED", "SPACE RELEASED",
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

    [Fact]
    public void LiveKeysButtonsAndWheelReachTheActiveGroup()
    {
        InputMgr mgr = InputMgr.Instance;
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
    }

    [Fact]
    public void ObjectsAreClickedAndHovered()
    {
        InputMgr mgr = InputMgr.Instance;
        SceneMgr.Instance.showViewport(ViewportType.MENU);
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
        mgr.removeInteractiveObject(top);
        mgr.removeInteractiveObject(under);
        SceneMgr.Instance.hideViewport(ViewportType.MENU);
    }

    // Replaying a log inits InputMgr again, which registers its mouse handlers a second time, so it runs after every other test.
    [Collection("Replay")]
    public class Replay
    {
        [Fact]
        public void LogIsReplayedAndRecorded()
        {
            Stage.Up();
            InputMgr mgr = InputMgr.Instance;
            mgr.setInputActionListenerGroup(InputGroup.DEFAULT);
            UnityEngine.Input.mousePosition = new Vector3(200, 215);
            // Nothing is kept yet, so the log holds just a pending key-up, stamped with this frame.
            Player.SendEvent(new Event { type = EventType.KeyUp });
            int s = int.Parse(mgr.exportInputLog().Split(':')[0]) + 1;
            mgr.update(0.016f);
            mgr.init(10, true, Log(s));
            List<string> heard = Listen();
            mgr.update(0.016f);
            Assert.Equal(new Vector2(100, 100), mgr.getMousePosition());
            mgr.update(0.016f);
            mgr.update(0.016f);
            Assert.Equal(Heard, heard);
            // The live mouse, at (200,105), moves the pointer back and is recorded after the replayed move.
            Assert.Equal(Log(s, $"~{s + 1}:200:105"), mgr.exportInputLog());
        }
    }
}
