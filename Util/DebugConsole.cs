namespace Util {
	/// <summary>
	/// The debug log: passes each message it is given to Debug.Log.
	/// </summary>
	public class DebugConsole {
		public static readonly DebugConsole Instance = new DebugConsole();

		public void AddMessage(string message) {
			UnityEngine.Debug.Log(message);
		}
	}
}
