/*
 * Describes vector shapes as loadable data. Each subclass lists its parameters, each with a key, a
 * default and a callback that names one of its private fields. Its define method then forwards
 * those stored values to a single VectorArt setter, with no checking of its own. define reads
 * whatever the fields hold, so before loading has run it passes C# defaults such as zero, null and
 * fully transparent black.
 */
using UnityEngine;
using System.Collections.Generic;
using Loading;
using Math;

namespace Gfx {
	/// <summary>
	/// Base class for art definitions (for instantiating art objects).
	/// </summary>
	public abstract class VectorArtDefinition {
		/// <summary>
		/// Each subclass applies its own stored parameters to the given VectorArt; the base class
		/// holds no data.
		/// </summary>
		internal abstract void define(VectorArt vectorArt);
	}

	public class VectorArtDefinitionCircle : VectorArtDefinition {
		private float r_;
		private Vector2 pos_;
		private Color bColor_;
		private float bWidth_;
		private Color fColor_;

		private VectorArtDefinitionCircle() {
		}

		/// <summary>
		/// The second argument of each entry is its default: radius 5.0, position zero, a black
		/// border of width 1 and a black fill; each callback string must match its field name.
		/// </summary>
		private static List<Loadable> GetLoadableParams() {
			List<Loadable> retval = new List<Loadable>();
			retval.Add(LoadableFloat.CreateInstance("Radius", 5.0f, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionCircle, float>("r_")));
			retval.Add(LoadableVector2.CreateInstance("Position", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionCircle, Vector2>("pos_")));
			retval.Add(LoadableColor.CreateInstance("BorderColor", Color.black, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionCircle, Color>("bColor_")));
			retval.Add(LoadableInt.CreateInstance("BorderWidth", 1, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionCircle, int>("bWidth_")));
			retval.Add(LoadableColor.CreateInstance("FillColor", Color.black, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionCircle, Color>("fColor_")));			
			return retval;
		}

		/// <summary>
		/// The precision argument is computed from the radius through GetCirclePrecision rather
		/// than loaded, so only the radius controls it.
		/// </summary>
		internal override void define(VectorArt art) {
			art.setAsCircle(pos_, r_, VectorArt.GetCirclePrecision(r_), bColor_, bWidth_, fColor_);
		}
	}

	public class VectorArtDefinitionRectangle : VectorArtDefinition {
		private AABBox rect_;
		private Color bColor_;
		private float bWidth_;
		private Color fColor_;

		private VectorArtDefinitionRectangle() {
		}

		private static List<Loadable> GetLoadableParams() {
			List<Loadable> retval = new List<Loadable>();
			// The default box is built from -5, 5, -5, 5, and the callback string must match
			// rect_.
			retval.Add(LoadableAABBox.CreateInstance("Rect", new AABBox(-5.0f, 5.0f, -5.0f, 5.0f), LoadableUtil.SetVarByNameCallback<VectorArtDefinitionRectangle, AABBox>("rect_")));
			retval.Add(LoadableColor.CreateInstance("BorderColor", Color.black, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionRectangle, Color>("bColor_")));
			retval.Add(LoadableInt.CreateInstance("BorderWidth", 1, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionRectangle, int>("bWidth_")));
			retval.Add(LoadableColor.CreateInstance("FillColor", Color.black, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionRectangle, Color>("fColor_")));	
			return retval;
		}

		internal override void define(VectorArt art) {
			// The box is unpacked as l_, r_, t_, b_ in that order, so swapping fields here changes
			// the drawn shape.
			art.setAsRectangle(rect_.l_, rect_.r_, rect_.t_, rect_.b_, bColor_, bWidth_, fColor_);
		}
	}

	public class VectorArtDefinitionShape : VectorArtDefinition {
		private List<Vector2> points_;
		private bool closed_;
		private Color bColor_;
		private float bWidth_;
		private Color fColor_;

		private VectorArtDefinitionShape() {
		}

		private static List<Loadable> GetLoadableParams() {
			List<Loadable> retval = new List<Loadable>();
			// Points defaults to null, so a definition loaded without a Points entry passes null
			// to setAsVectorArt in define.
			retval.Add(LoadableList.CreateInstance<Vector2>("Points", null, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionShape, List<Vector2>>("points_")));
			// Closed defaults to true, while the colors and border width default as in the other
			// shapes.
			retval.Add(LoadableBool.CreateInstance("Closed", true, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionShape, bool>("closed_")));
			retval.Add(LoadableColor.CreateInstance("BorderColor", Color.black, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionShape, Color>("bColor_")));
			retval.Add(LoadableInt.CreateInstance("BorderWidth", 1, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionShape, int>("bWidth_")));
			retval.Add(LoadableColor.CreateInstance("FillColor", Color.black, LoadableUtil.SetVarByNameCallback<VectorArtDefinitionShape, Color>("fColor_")));	
			return retval;
		}

		internal override void define(VectorArt art) {
			// The stored points_ list reference is passed on together with the closed flag, border
			// settings and fill color.
			art.setAsVectorArt(points_, closed_, bColor_, bWidth_, fColor_);
		}
	}
}
