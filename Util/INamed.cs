/*
 * Anything that reports its name as a string through getName.
 */
namespace Util {
	public interface INamed {
		string getName();
	}
}
