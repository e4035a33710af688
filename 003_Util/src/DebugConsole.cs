using System.Collections.Generic;

namespace Util {
	/// <summary>
	/// The on-screen debug log: keeps the messages it is given and passes each to Debug.Log.
	/// </summary>
	public class DebugConsole {
		public static readonly DebugConsole Instance = new DebugConsole();

		public readonly List<string> messages_ = new List<string>();

		public void AddMessage(string message) {
			messages_.Add(message);
			UnityEngine.Debug.Log(message);
		}
	}
}
