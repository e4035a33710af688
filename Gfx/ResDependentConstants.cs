/*
 * Holds a screen-height threshold and two short parameter key strings.
 */
namespace Gfx {
	public static class ResDependentConstants {
		public const int HIGH_RES_HEIGHT = 750;
		
		public const string LOW_PARAM_KEY = "LP";
		public const string HIGH_PARAM_KEY = "HP";
	}
}
