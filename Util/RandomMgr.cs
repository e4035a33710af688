namespace Util {

/*****************************************************
 * RandomMgr
 * 
 * A Manager Class for Random Number Generator
 *****************************************************/
public class RandomMgr {
	/// <summary>
	/// One generator for the whole process, seeded once from UnityEngine.Random when Instance is
	/// first created.
	/// </summary>
	public readonly RandomGenerator gen_ = new RandomGenerator((uint)UnityEngine.Random.Range(1, 1337));

	private RandomMgr() { }

	public static readonly RandomMgr Instance = new RandomMgr();
}

} // end of namespace
