/*
 * Defines the three named values LEFT, RIGHT and CENTER as a CustomEnum keyed by their names.
 */
using Util;

namespace Gfx {
	public class TextFieldAutoSize : CustomEnum<TextFieldAutoSize> {
		public static readonly TextFieldAutoSize LEFT = new TextFieldAutoSize("LEFT");
		public static readonly TextFieldAutoSize RIGHT = new TextFieldAutoSize("RIGHT");
		public static readonly TextFieldAutoSize CENTER = new TextFieldAutoSize("CENTER");
		public TextFieldAutoSize(string name) : base(name) {}
	}
}
