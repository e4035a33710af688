namespace Util {
/*****************************************************
 * CompareFunctions
 * 
 * A Utility Class to group all the Compare Delegates.
 *****************************************************/
public static class CompareFunctions {
	/// <summary>
	/// Compares two objects randomly.
	/// </summary>
	public static int Randomize<T>(T lhs, T rhs) {
		// The result ignores both arguments and is never 0. Each call advances the shared
		// RandomMgr stream.
		if (RandomMgr.Instance.gen_.randBoolean()) {
			return -1;
		} else {
			return 1;
		}
	}

	/// <summary>
	/// Compares two objects using their Names.
	/// </summary>
	public static int CompareString(string lhs, string rhs) {
		return lhs.CompareTo(rhs);
	}

	/// <summary>
	/// Compares two objects using their values.
	/// </summary>
	public static int CompareNumbers(float lhs, float rhs) {
		if (lhs < rhs) {
			return -1;
		} else {
			return lhs > rhs ? 1 : 0;
		}
	}

	/// <summary>
	/// Compares two objects using their values.
	/// </summary>
	public static int CompareInts(int lhs, int rhs) {
		return lhs.CompareTo(rhs);
	}

	public static int CompareNamedObjects<T>(T lhs, T rhs) where T : INamed {
		string lhsName = lhs.getName();
		string rhsName = rhs.getName();

		return lhsName.CompareTo(rhsName);
	}
}

} // end of namespace
