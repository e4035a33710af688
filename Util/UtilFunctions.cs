/*
 * Exchanges the values of two caller variables through ref parameters.
 */
namespace Util {
public static class UtilFunctions {
	public static void Swap<T>(ref T lhs, ref T rhs) {
		// Keeps the old lhs so rhs can still receive it.
		T temp = lhs;
		lhs = rhs;
		rhs = temp;
	}
}
}
