/*
 * Builds one graphic out of several component graphics. GetLoadableParams registers a
 * "GraphicInfos" list entry whose callback, SetGraphics, adds each listed info's gfx_ to the
 * target in list order. In game mode the default constructor first gives the assembly its own
 * GameObject with a SpriteRenderer. Clone copies through the copy constructor.
 */
using System.Collections.Generic;
using UnityEngine;

using Loading;
using Util;

namespace Gfx {
	public class GraphicAssembly : Gfx.Graphic {
		public GraphicAssembly() {
			if (EditorUtilWrapper.IN_GAME_MODE) {
				this.setGameObject(new GameObject("Assembly", typeof(SpriteRenderer)));
			}
		}
		public GraphicAssembly(GraphicAssembly o)
		: base(o) {
		}

		private static List<Loadable> GetLoadableParams() {
			List<Loadable> loadables = new List<Loadable>();
			loadables.Add(LoadableList.CreateInstance<GraphicAssemblyInfo>(
				"GraphicInfos", null, SetGraphics));
			return loadables;
		}
		private static void SetGraphics(
			object target, List<GraphicAssemblyInfo> graphics
		) {
			GraphicAssembly graphicAssembly = target as GraphicAssembly;
			// The count is read once before the loop, and the graphics are added in the order the
			// loaded list holds them.
			for (int i = 0, imax = graphics.Count; i < imax; i++) {
				GraphicAssemblyInfo info = graphics[i];
				graphicAssembly.addGraphic(info.gfx_);
			}
		}

		public override object Clone() {
			return new GraphicAssembly(this);
		}
	}
}
