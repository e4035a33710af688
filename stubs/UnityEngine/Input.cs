// Stand-in for UnityEngine's input: mouse position, GUI events and key codes, all set by the host (Unity is not available here).
namespace UnityEngine
{
    public static class Input
    {
        // Screen pixels, origin at the bottom left; set by the host.
        public static Vector3 mousePosition { get; set; }
    }

    // The host sets the fields and delivers the event with UnityEngine.StandIn.Player.SendEvent,
    // which makes it Event.current during the OnGUI calls.
    public sealed class Event
    {
        public static Event current { get; set; }

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public int button { get; set; }
        public Vector2 delta { get; set; }

        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
        public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp;
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
    }

    // Unity's numbers for the keys the project names; it also binds keys by number alone
    // (InputMgr: 8, 9, 13, 27, 96, 127, 271, 303-306), and sizes its key tables from the largest
    // value, which is 509 in Unity.
    public enum KeyCode
    {
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Joystick8Button19 = 509,
    }
}
