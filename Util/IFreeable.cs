namespace Util {
	/// <summary>
	/// An object that releases what it holds (graphics, listeners, list links) when freed.
	/// </summary>
	public interface IFreeable {
		void free();
	}
}
