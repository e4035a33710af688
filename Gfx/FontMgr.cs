/*
 * Holds five UI fonts in static fields that the loading system fills in. GetLoadables returns one
 * LoadableFont per font, each keyed by a name and given a callback that targets the matching
 * FontMgr field by that field's name. The read-only properties then hand those fields out, and
 * GetLoadPriority returns a fixed 5.
 */
using UnityEngine;
using System.Collections.Generic;
using Loading;

namespace Gfx {
	public class FontMgr : LoadableDataObject {
		/// <summary>
		/// All five fields stay null until their load callbacks assign them, so reading a property
		/// before loading yields null.
		/// </summary>
		static private Font DroidFont;
		static private Font DroidBoldFont;
		static private Font DroidMonoFont;
		static private Font ReckenerFont;
		static private Font ReckenerBoldFont;		

		private static int GetLoadPriority() {
			return 5;
		}

		private static List<Loadable> GetLoadables() {
			List<Loadable> retval = new List<Loadable>();
			// The string given to SetVarByNameCallback must equal the field name exactly, so
			// renaming a field means changing this string too; the default passed is null.
			retval.Add(LoadableFont.CreateInstance("DroidFont", null, LoadableUtil.SetVarByNameCallback<FontMgr,Font>("DroidFont")));
			retval.Add(LoadableFont.CreateInstance("DroidBoldFont", null, LoadableUtil.SetVarByNameCallback<FontMgr, Font>("DroidBoldFont")));
			retval.Add(LoadableFont.CreateInstance("DroidMonoFont", null, LoadableUtil.SetVarByNameCallback<FontMgr, Font>("DroidMonoFont")));
			retval.Add(LoadableFont.CreateInstance("ReckenerFont", null, LoadableUtil.SetVarByNameCallback<FontMgr, Font>("ReckenerFont")));
			retval.Add(LoadableFont.CreateInstance("ReckenerBoldFont", null, LoadableUtil.SetVarByNameCallback<FontMgr, Font>("ReckenerBoldFont")));
			return retval;
		}

		public static Font DROID {
			get { return DroidFont; }
		}

		public static Font DROID_BOLD {
			get { return DroidBoldFont; }
		}

		public static Font DROID_MONO {
			get { return DroidMonoFont; }
		}

		public static Font RECKENER {
			get { return ReckenerFont; }
		}

		public static Font RECKENER_BOLD {
			get { return ReckenerBoldFont; }
		}

		/// <summary>
		/// Private so no instance can be created with new from outside; the fonts are reached only
		/// through the static properties.
		/// </summary>
		private FontMgr() {
		}
	}
}
