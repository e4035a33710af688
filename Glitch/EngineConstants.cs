/*
 * Holds read-only engine settings that are derived from a target frame rate, an input mode and a
 * default screen box. In game mode, Instance returns the constants passed to Engine.init, which is
 * null before init runs. Outside game mode it returns fixed defaults: 480 by 320, mouse input and
 * 60 fps.
 */
using Math;
using Util;

namespace Glitch {
	public enum EngineInputMode {
		MOUSE,
		TOUCH
	}

	public class EngineConstants {
		static EngineConstants InstanceRef;
		public static EngineConstants Instance { get {
			return EditorUtilWrapper.IN_GAME_MODE ? InstanceRef : EditorInstanceRef;
		} }

		public readonly int TARGET_FRAMERATE;
		public readonly float TARGET_FRAME_TIME;
		public readonly EngineInputMode INPUT_MODE;
		public readonly bool TOUCH_INPUT;
		public readonly AABBox DEFAULT_SCREEN_DIMS;

		internal static void SetEngineConstants(EngineConstants constants) {
			InstanceRef = constants;
		}

		public EngineConstants(AABBox defaultDims, EngineInputMode inputMode, int targetFps) {
			TARGET_FRAMERATE = targetFps;
			// For example, 60 fps gives about 0.0167 seconds; a targetFps of zero gives float
			// infinity rather than an exception.
			TARGET_FRAME_TIME = 1.0f / (float)targetFps;
			INPUT_MODE = inputMode;
			TOUCH_INPUT = inputMode == EngineInputMode.TOUCH;
			DEFAULT_SCREEN_DIMS = defaultDims;
		}

		private static EngineConstants EditorInstanceRef = new EngineConstants(new AABBox(480.0f, 320.0f), EngineInputMode.MOUSE, 60);
	}
}
