/*
 * Sets up a graphic whose GameObject comes from one LoadableResDependentGameObject entry named
 * "Graphic", handed to Graphic.SetGameObject. In game mode the default constructor first creates a
 * GameObject with a SpriteRenderer.
 */
using System.Collections.Generic;
using UnityEngine;
using Loading;
using Util;

namespace Gfx {
	public class ResDependentGraphic : Graphic {
		public ResDependentGraphic() {
			if (EditorUtilWrapper.IN_GAME_MODE) {
				this.setGameObject(new GameObject(
					"ResDependentGfx", typeof(SpriteRenderer))
				);
			}
		}
		public ResDependentGraphic(ResDependentGraphic o)
		: base(o) {
		}
		
		private static List<Loadable> GetLoadableParams() {
			List<Loadable> loadables = new List<Loadable>();
			loadables.Add(LoadableResDependentGameObject.CreateInstance(
				"Graphic", Graphic.SetGameObject)
			);
			return loadables;
		}

		/// <summary>
		/// Cloning uses the copy constructor, which only passes the source to the base Graphic copy
		/// constructor.
		/// </summary>
		public override object Clone() {
			return new ResDependentGraphic(this);
		}
	}
}
