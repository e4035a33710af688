using UnityEngine;
using System.Collections.Generic;
using Scene;
using Loading;
using Gfx;
using Math;
using Util;

namespace Gfx {
/// <summary>
/// Describes a placed graphic: which Graphic to use plus the transform and look applied to it when
/// loaded.
/// </summary>
public class GraphicAssemblyInfo {

	internal Graphic gfx_;

	private GraphicAssemblyInfo() {
	}

	/// <summary>
	/// Order matters: "Graphic" comes first so gfx_ is set before the setters below call into it.
	/// </summary>
	private static List<Loadable> GetLoadableParams() {
		List<Loadable> result = new List<Loadable>();
		result.Add(LoadableObject.CreateInstance<Graphic>(
			"Graphic", LoadableUtil.SetVarByNameCallback<GraphicAssemblyInfo, Graphic>("gfx_")));
		result.Add(LoadableVector2.CreateInstance("Offset", Vector2Util.ZERO, SetPos));
		result.Add(LoadableFloat.CreateInstance("Scale", 1f, SetScale));
		result.Add(LoadableFloat.CreateInstance("Angle", 0f, SetAngle));

		result.Add(LoadableFloat.CreateInstance("Alpha", 1f, SetAlpha));
		result.Add(LoadableFloat.CreateInstance("TimeRatio", 1f, SetTimeRatio));
		// Default tint is ColorUtil.CLEAR, which SetColorTint ignores when its alpha is zero, so
		// an unset tint leaves the graphic's own color alone.
		result.Add(LoadableColor.CreateInstance("TintColor", ColorUtil.CLEAR, SetColorTint));

		return result;
	}

	/************************************************************************/
	// Interface
	/************************************************************************/
	private static void SetPos(object target, Vector2 pos) {
		GraphicAssemblyInfo gfx = target as GraphicAssemblyInfo;
		gfx.gfx_.moveTo(pos);
	}

	private static void SetScale(object target, float scale) {
		GraphicAssemblyInfo gfx = target as GraphicAssemblyInfo;
		gfx.gfx_.setScale(scale);
	}

	private static void SetAngle(object target, float angle) {
		GraphicAssemblyInfo gfx = target as GraphicAssemblyInfo;
		gfx.gfx_.setOrientation(angle);
	}

	private static void SetAlpha(object target, float alpha) {
		GraphicAssemblyInfo gfx = target as GraphicAssemblyInfo;
		gfx.gfx_.setAlpha(alpha);
	}

	private static void SetTimeRatio(object target, float timeRatio) {
		GraphicAssemblyInfo gfx = target as GraphicAssemblyInfo;
		gfx.gfx_.setTimeRatio(timeRatio);
	}

	private static void SetColorTint(object target, Color colorTint) {
		// Tints with alpha at or below 0.000001 are skipped rather than applied, so a clear tint
		// means "no tint" instead of making the graphic invisible.
		if (colorTint.a > MathUtil.EPSILON) {
			GraphicAssemblyInfo gfx = target as GraphicAssemblyInfo;
			gfx.gfx_.setColor(colorTint);
		}
	}
}
}
