using System;

namespace Util {
	public static class FunctionUtil {
		/// <summary>
		/// Fixes the last argument of a three-argument action.
		/// </summary>
		public static Action<T1, T2> BindLast<T1, T2, T3>(Action<T1, T2, T3> f, T3 last) {
			return (a, b) => f(a, b, last);
		}
	}
}
