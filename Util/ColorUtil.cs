using System;
using System.Collections.Generic;
using UnityEngine;

namespace Util {

/*****************************************************
 * ColorUtil
 * 
 * A Utility Class for Color.
 *****************************************************/
public static class ColorUtil {

	/// <summary>
	/// Packed layout is 0xAARRGGBB, with alpha in the top byte and blue in the lowest.
	/// </summary>
	private const uint RED_COMPONENT = 0xFF0000;
	private const uint BLUE_COMPONENT = 0xFF;
	private const uint GREEN_COMPONENT = 0xFF00;
	private const uint ALPHA_COMPONENT = 0xFF000000;
	private const uint RGB_COMPONENT = 0xFFFFFF;

	#region Default Colors

	/// <summary>
	/// Each getter builds a new value on every read.
	/// </summary>
	public static Color32 CLEAR32 {
		get { return new Color32((Byte)0, (Byte)0, (Byte)0, (Byte)0); }
	}

	public static Color CLEAR {
		get { return new Color(0, 0, 0, 0); }
	}
	
	public static Color WHITE {
		get { return CreateColor(0xFFFFFFFF); }
	}

	public static Color BLACK {
		get { return CreateColor(ALPHA_COMPONENT); }
	}

	public static Color VERY_LIGHT_GREY {
		get { return CreateColor(0xFFDDDDDD); }
	}

	public static Color LIGHT_GREY {
		get { return CreateColor(0xFFBBBBBB); }
	}

	public static Color GREY {
		get { return CreateColor(0xFF777777); }
	}

	public static Color DARK_GREY {
		get { return CreateColor(0xFF333333); }
	}

	public static Color VERY_DARK_GREY {
		get { return CreateColor(0xFF0D0E10); }
	}

	public static Color BLUE {
		get { return CreateColor(0xFF0000FF); }
	}

	public static Color DARK_BLUE {
		get { return CreateColor(0xFF0000FA); }
	}

	public static Color LIGHT_BLUE {
		get { return CreateColor(0xFF007FFF); }
	}

	public static Color GREEN {
		get { return CreateColor(0xFF00FF00); }
	}

	public static Color DARK_GREEN {
		get { return CreateColor(0xFF00AA00); }
	}

	public static Color LIGHT_GREEN {
		get { return CreateColor(0xFFAAFF00); }
	}

	public static Color LIME {
		get { return CreateColor(0xFF7FFF00); }
	}

	public static Color RED {
		get { return CreateColor(0xFFFF0000); }
	}

	public static Color LIGHT_RED {
		get { return CreateColor(0xFFFF007F); }
	}

	public static Color DARK_RED {
		get { return CreateColor(0xFFAA0000); }
	}

	public static Color YELLOW {
		get { return CreateColor(0xFFFFFF00); }
	}

	public static Color CYAN {
		get { return CreateColor(0xFF00FFFF); }
	}

	public static Color LIGHT_CYAN {
		get { return CreateColor(0xFF77FFFF); }
	}

	public static Color MAGENTA {
		get { return CreateColor(0xFFFF00ff); }
	}

	public static Color ORANGE {
		get { return CreateColor(0xFFFF7F00); }
	}

	public static Color LIGHT_ORANGE {
		get { return CreateColor(0xFFFFAF60); }
	}

	public static Color TEAL {
		get { return CreateColor(0xFF7AFFB1); }
	}

	public static Color DARK_TEAL {
		get { return CreateColor(0xFF2ACF71); }
	}

	public static Color BRONZE {
		get { return CreateColor(0xFFCD7F32); }
	}

	public static Color SILVER {
		get { return CreateColor(0xFFC9C0BB); }
	}

	public static Color GOLD {
		get {	return CreateColor(0xFFFFD700); }
	}

	#endregion

	/// <summary>
	/// Create a color out of the given uint. 
	/// </summary>
	public static Color CreateColor(uint argbVal) {
		// Each byte maps into [0, 1] by dividing by 255; for example, 0xFF7F0000 gives r = 127/255
		// ≈ 0.498 and a = 1.
		float a =  (float)((argbVal&ALPHA_COMPONENT)>>24);
		float r =  (float)((argbVal&RED_COMPONENT)>>16);
		float g =  (float)((argbVal&GREEN_COMPONENT)>>8);
		float b =  (float)(argbVal&BLUE_COMPONENT);
		return new Color(r/255, g/255, b/255, a/255);
	}

	/// <summary>
	/// Change the color to the alpha given.
	/// </summary>
	public static Color CreateColor(Color baseColor, float alpha) {
		return new Color(baseColor.r, baseColor.g, baseColor.b, alpha);
	}

	/// <summary>
	/// Premultiplies an RGBA color appropriately.
	/// </summary>
	public static Color CreatePreMultipliedColor(float r, float g, float b, float a) {
		// Alpha is applied only to the RGB channels. The three-argument Color constructor gives
		// the result an alpha of 1.
		return new Color(
			r * a,
			g * a,
			b * a);
	}
	
	/// <summary>
	/// Premultiplies an RGBA color appropriately.
	/// </summary>
	public static Color CreatePreMultipliedColor(Color baseColor, float alpha) {
		return new Color(
			baseColor.r * alpha,
			baseColor.g * alpha,
			baseColor.b * alpha);
	}

	/// <summary>
	/// Gets the alpha portion of a uint color.
	/// </summary>
	public static uint GetAlpha(uint argbVal) {
		return (argbVal&ALPHA_COMPONENT)>>24;
	}
	/// <summary>
	/// Gets the alpha portion of a color.
	/// </summary>
	public static uint GetAlpha(Color color) {
		// These getters truncate x*255, so 0.5 gives 127. Components outside [0, 1] are not
		// clamped before the cast.
		return (uint)(color.a * 255f);
	}

	/// <summary>
	/// Gets the red portion of a uint color.
	/// </summary>
	public static uint GetRed(uint argbVal) {
		return (argbVal&RED_COMPONENT)>>16;
	}

	/// <summary>
	/// Gets the red portion of a color.
	/// </summary>
	public static uint GetRed(Color color) {
		return (uint)(color.r * 255f);
	}

	/// <summary>
	/// Gets the blue portion of a uint color.
	/// </summary>
	public static uint GetBlue(uint argbVal) {
		return (argbVal&BLUE_COMPONENT);
	}

	/// <summary>
	/// Gets the blue portion of a color.
	/// </summary>
	public static uint GetBlue(Color color) {
		return (uint)(color.b * 255f);
	}
	
	/// <summary>
	/// Gets the green portion of a uint color.
	/// </summary>
	public static uint GetGreen(uint argbVal) {
		return (argbVal&GREEN_COMPONENT)>>8;
	}
	
	/// <summary>
	/// Gets the green portion of a color.
	/// </summary>
	public static uint GetGreen(Color color) {
		return (uint)(color.g * 255f);
	}

	/// <summary>
	/// Gets the rgb portion of a uint color.
	/// </summary>
	public static uint GetRGB(uint argbVal) {
		return (argbVal&RGB_COMPONENT);
	}

	/// <summary>
	/// Gets the rgb portion of a color.
	/// </summary>
	public static uint ToRGB(this Color color) { // extension
		// The alpha byte is left 0 in the packed result.
		uint r = ((uint)(color.r * 255f)) << 16;
		uint g = ((uint)(color.g * 255f)) << 8;
		uint b = ((uint)(color.b * 255f));

		return r | g | b;
	}

	/// <summary>
	/// Gets the argb portion of a color.
	/// </summary>
	public static uint ToARGB(this Color color) {
		uint a = ((uint)(color.a * 255f)) << 24;
		uint r = ((uint)(color.r * 255f)) << 16;
		uint g = ((uint)(color.g * 255f)) << 8;
		uint b = ((uint)(color.b * 255f));

		return a | r | g | b;
	}

	/// <summary>
	/// PreMultiply the color by alpha as a uint.
	/// </summary>
	public static uint PreMultiplyAlpha(uint argbVal, float alpha) {
		// The input alpha byte is discarded, and the result is always opaque. For example,
		// 0x80FF8000 with alpha 0.5 gives 0xFF7F4000.
		uint r = (argbVal&RED_COMPONENT)>>16;
		uint g = (argbVal&GREEN_COMPONENT)>>8;
		uint b = (argbVal&BLUE_COMPONENT);
		r = (uint)((float)r*alpha);
		g = (uint)((float)g*alpha);
		b = (uint)((float)b*alpha);
		return ALPHA_COMPONENT|(r<<16)|(g<<8)|b;
	}

	/// <summary>
	/// PreMultiply the color by alpha as a Color
	/// </summary>
	public static Color PreMultiplyAlpha(Color colorVal, float alpha) {
		return new Color(
			colorVal.r*alpha,
			colorVal.g*alpha,
			colorVal.b*alpha,
			1f);
	}

	/// <summary>
	/// Lerps between two colors that are uints.
	/// </summary>
	public static uint LerpColor(uint startColor, uint endColor, float ratio) {
		// Ratios at or beyond the ends return an input unchanged, so the channel math only runs
		// for ratios strictly between 0 and 1. For example, 0xFF000000 to 0xFFFFFFFF at 0.5 gives
		// 0xFF7F7F7F.
		if (ratio >= 1) {
			return endColor;
		} else if (ratio <= 0) {
			return startColor;
		} else {
			float ratioInv = 1 - ratio;
			uint a1 = (startColor&ALPHA_COMPONENT)>>24;
			uint r1 = (startColor&RED_COMPONENT)>>16;
			uint g1 = (startColor&GREEN_COMPONENT)>>8;
			uint b1 = startColor&BLUE_COMPONENT;
			uint a2 = (endColor&ALPHA_COMPONENT)>>24;
			uint r2 = (endColor&RED_COMPONENT)>>16;
			uint g2 = (endColor&GREEN_COMPONENT)>>8;
			uint b2 = endColor&BLUE_COMPONENT;
			
			uint a = (uint)((float)a1*ratioInv+(float)a2*ratio);
			uint r = (uint)((float)r1*ratioInv+(float)r2*ratio);
			uint g = (uint)((float)g1*ratioInv+(float)g2*ratio);
			uint b = (uint)((float)b1*ratioInv+(float)b2*ratio);
			
			return (a<<24)|(r<<16)|(g<<8)|b;
		}
	}
	

	/// <summary>
	/// Lerps between two colors that are Colors.
	/// </summary>
	public static Color LerpColor(this Color startColor, Color endColor, float ratio) {
		// Color.Lerp clamps the ratio to [0, 1].
		return Color.Lerp(startColor, endColor, ratio);
	}

	/// <summary>
	/// Returns a lightened copy of the color.
	/// </summary>
	public static Color LightenedCopy(this Color color, float lightValue) {
		// The offset is not clamped, so channels can leave [0, 1].
		return new Color(
			color.r + lightValue,
			color.g + lightValue,
			color.b + lightValue,
			color.a);
	}

	/// <summary>
	/// Returns a darked copy of the color.
	/// </summary>
	public static Color DarkenedCopy(this Color color, float darkValue) {
		return new Color(
			color.r - darkValue,
			color.g - darkValue,
			color.b - darkValue,
			color.a);
	}

	/// <summary>
	/// Returns a colored copy with the hue rotated around the values.
	/// </summary>
	public static Color HueRotationCopy(this Color color, float hueShiftDegrees) {
		return HueRotationCopy(color, hueShiftDegrees, 1f);
	}

	/// <summary>
	/// Returns a colored copy with the hue rotated and saturation changed around the values.
	/// </summary>
	public static Color HueRotationCopy(this Color color, float hueShiftDegrees, float saturationMult) {
		return HueRotationCopy(color, hueShiftDegrees, saturationMult, 1f);
	}

	/// <summary>
	/// Returns a colored copy with the hue rotated and saturation and value changed around the values.
	/// </summary>
	public static Color HueRotationCopy(this Color color, float hueShiftDegrees, float saturationMult, float valueMult) {
		// 0.299, 0.587 and 0.114 are luma weights: U scales the grey part, while V and W scale and
		// rotate the chroma by the cosine and sine of the angle. With 0 degrees and both
		// multipliers at 1, the matrix is roughly the identity. Alpha is kept, and the results are
		// not clamped.
		float theta = hueShiftDegrees*Mathf.Deg2Rad;
		float U = valueMult;
		float V = valueMult*saturationMult*Mathf.Cos(theta);
		float W = valueMult*saturationMult*Mathf.Sin(theta);
		float R = color.r * (0.299f*U + 0.701f*V + 0.168f*W) +
				  color.g * (0.587f*U - 0.587f*V + 0.330f*W) + 
				  color.b * (0.114f*U - 0.114f*V - 0.497f*W);
		float G = color.r * (0.299f*U - 0.299f*V - 0.328f*W) +
				  color.g * (0.587f*U + 0.413f*V + 0.035f*W) + 
				  color.b * (0.114f*U - 0.114f*V + 0.292f*W);
		float B = color.r * (0.299f*U - 0.300f*V + 1.25f*W) +
				  color.g * (0.587f*U - 0.588f*V - 1.05f*W) + 
				  color.b * (0.114f*U + 0.886f*V - 0.203f*W);
			
		return new Color(R, G, B, color.a);
	}

	/// <summary>
	/// Creates a Color out of a string representation.
	/// </summary>
	public static Color Parse(string data) { // formated as a uint
		// Expects a decimal uint string, such as "4294901760" for 0xFFFF0000, opaque red. Hex or
		// other text makes uint.Parse throw.
		return CreateColor(uint.Parse(data));
	}

	/// <summary>
	/// Creates a Monocolor Texture2D.
	/// Note: DEPRECIATED. This was useful in Immediate Mode GUI. Now, not so much.
	/// </summary>
	private static Dictionary<Color, Texture2D> ColorTextures = new Dictionary<Color, Texture2D>();
	/// <summary>
	/// One 1x1 texture is cached per colour, and entries are never removed. Keys compare exact
	/// float values, so nearly equal colours get separate textures.
	/// </summary>
	public static Texture2D GetColorTexture(Color color) {
		if (!ColorTextures.ContainsKey(color)) {
			Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			texture.SetPixel(0, 0, color);
			// Apply uploads the pixel; without it, SetPixel is not visible to rendering.
			texture.Apply();

			ColorTextures.Add(color, texture);
		}

		return ColorTextures[color];
	}	
}

} // end of namespace
