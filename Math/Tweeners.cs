using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Math
{
	
public static class Vector4Util
{
  public static string ToString(this Vector4 vect)
  {
		return ToString(vect, -1);
	}
  
  /// <summary>
  /// A negative precision uses default float formatting. Otherwise it uses fixed-point
  /// "F&lt;precision&gt;", so 2 turns 1.5 into "1.50". Both use the current culture.
  /// </summary>
  public static string ToString(this Vector4 vect, int precision)
  {
  	if(precision < 0)
  		return "(" + vect.x.ToString()
  			+ ", " + vect.y.ToString()
  			+ ", " + vect.z.ToString()
  			+ ", " + vect.w.ToString()
  			+ ")";
  	string rule = "F" + precision;
  	return "(" + vect.x.ToString(rule)
  		+ ", " + vect.y.ToString(rule)
  		+ ", " + vect.z.ToString(rule)
  		+ ", " + vect.w.ToString(rule)
  		+ ")";
	}

  	/// <summary>
  	/// Expects exactly the "(x, y, z, w)" form written by ToString. The separator is ", ", the
  	/// first field drops "(", and the last field drops ")". Parsing uses the current culture, so a
  	/// culture with comma decimals breaks the round-trip.
  	/// </summary>
  	public static Vector4 FromString(string data)
	{
		string[] vects = System.Text.RegularExpressions.Regex.Split(data, ", ");
		int i = 0;
		string x = vects[i++];
		string y = vects[i++];
		string z = vects[i++];
		string w = vects[i++];
		x = x.Substring(1);
		w = w.Substring(0, w.Length-1);
		return new Vector4(float.Parse(x), float.Parse(y), float.Parse(z), float.Parse(w));
	}
	
	public static Vector4 Parse(string data)
	{
		return FromString(data);
	}

}

public static class BoundsUtil
{
  // Both center and extents are zero
  public static bool IsZero(this Bounds bounds) {
	return bounds.center == Vector3Util.ZERO && bounds.extents == Vector3Util.ZERO;
  }
}

public class LinearTweener : ITweener
{
	public static readonly LinearTweener DEFAULT = new LinearTweener(1.0f);
	
	private float multiplyer_;
	
	public LinearTweener(float multiplyer)
	{
		multiplyer_ = multiplyer;
	}
	
	/// <summary>
	/// The output is clamped to [0, multiplyer_] for ratios outside [0, 1].
	/// </summary>
	public float getValue(float ratio)
	{
		if (ratio < 0) {
			return 0;
		}
		if (ratio > 1) {
			return multiplyer_;
		}
		return ratio*multiplyer_;
	}
	public float getInvValue(float ratio)
	{
		// Mirrors the ratio, so getInvValue(0.25) equals getValue(0.75).
		return getValue(1.0f-ratio);
	}
}

public class SquareTweener : ITweener
{
	public static readonly SquareTweener DEFAULT = new SquareTweener();
	
    public SquareTweener()
    {
    }
	
	public float getValue(float ratio)
	{
		if (ratio < 0) {
			return 0f;
		}
		if (ratio > 1) {
			return 1;
		}
		return ratio*ratio;
	}
	/// <summary>
	/// This is (1-r)², not 1-r². At r=0.5 it gives 0.25.
	/// </summary>
	public float getInvValue(float ratio)
	{
		if (ratio < 0) {
			return 1f;
		}
		if (ratio > 1) {
			return 0;
		}
		float tmp = 1-ratio;
		return tmp*tmp;
	}
}

/// <summary>
/// A generic tweener, described by a list of (value, time) keypoints and a function
/// value=f(time) defined by the keypoints and a function f
/// </summary>
public class CustomTweener : ITweener
{
	private const float BEZIER_FACTOR = 0.85f;
	private const float MIN_ACCEPTABLE_VARIATION = 0.000001f;
	private List<Vector2> keyFrames_ = new List<Vector2>();
	private List<BezierCurve2D> curves_ = new List<BezierCurve2D>();
	private float min_, max_;//Mini & maxi ratios (ie values on Ox axis)
	private float minVal_, maxVal_;
	/// <summary>
	/// Constructor with 2 keyframes and an arbitrary number of keyframes. The keyframe list is the union of the 2 keyframes and the array keyFrames.
	/// The 2 mandatory keyframes are necessary for making possible to see curve as functions y=f(x) (ie for any value of x, there is a single y=f(x) in the curve).
	/// the choice of the curve connecting keyframs is done during construction and cannot be changed afterwards.
	/// </summary>
	/// <param name='kf1'>
	/// Kf1. The first keyframe.
	/// </param>
	/// <param name='kf2'>
	/// Kf2. The second keyframe
	/// </param>
	/// <param name='keyFrames'>
	/// Key frames. An arbitrary number of keyframes (can be omitted)
	/// </param>
	public CustomTweener(Vector2 kf1, Vector2 kf2, params Vector2[] keyFrames)
	{
		// Keyframes are (time, value) pairs, sorted by time, and joined by quadratic Bézier
		// segments. keyFrames_[i] is the start of curves_[i], and the final key frame closes the
		// last segment.
		Vector2 v1 = new Vector2(), v2 = new Vector2(), v3 = new Vector2();
		//Copy to a list (convenience).
		List<Vector2> keyFramesLst = new List<Vector2>();
		keyFramesLst.Add(kf1);
		keyFramesLst.Add(kf2);
		keyFramesLst.AddRange(keyFrames);
		keyFramesLst.Sort(OrderKeyframes);
		BezierCurve2D bCurve;
		int N = keyFramesLst.Count;
		// With two keys, the control point is the midpoint, so the segment is a straight line.
		if(N == 2)
		{
			Vector2 f1 = keyFramesLst[0];
			Vector2 f2 = keyFramesLst[1];
			v1.x = f1.x + f2.x; v1.y = f1.y + f2.y;
			v1.x = v1.x*0.5f; v1.y = v1.y*0.5f;//Just get the mean point
			bCurve = new BezierCurve2D(f1, v1, f2);
			curves_.Add(bCurve);
			keyFrames_.Add(f1); keyFrames_.Add(f2);
		}
		else {
			Vector2 f1 = keyFramesLst[0];
			Vector2 f2 = keyFramesLst[1];
			Vector2 f3 = keyFramesLst[2];
			v2.x = f3.x-f1.x; v2.y = f3.y-f1.y;//Linear factor
			float side, f1Side;
	        f1Side = (f2.x - f1.x) * (f3.y - f2.y) - (f3.x - f2.x) * (f2.y - f1.y);//checks whether f3 is above or under (f1, f2) segment
			// The first control point sits on a line through f2 parallel to f1→f3, pulled back by
			// BEZIER_FACTOR of the x-share. Equal x values among the keys divide by zero.
			float ctrlFactor = (f2.x-f1.x)/v2.x*BEZIER_FACTOR;
			v1.x = f2.x- v2.x*ctrlFactor;
			v1.y = f2.y- v2.y*ctrlFactor;
			bCurve = new BezierCurve2D(f1, v1, f2);
			curves_.Add(bCurve);
			keyFrames_.Add(f1);
			//Loop on remaining keyframes
			for(int i = 3; i < N; ++i)
			{
				f1 = f2;
				f2 = f3;
				f3 = keyFramesLst[i];
				v3.x = f3.x-f1.x; v3.y = f3.y-f1.y;//Linear factor
				side = (f2.x - f1.x) * (f3.y - f2.y) - (f3.x - f2.x) * (f2.y - f1.y);//checks whether f3 is above or under the (f1, f2) segment
		        // The turn direction flips here. An S-bend cannot be one quadratic, so the span is
		        // split at the midpoint into two segments, and the midpoint is recorded as an
		        // extra key frame.
		        if(side*f1Side < 0)//In this case, f3 is not in the same side of (f1, f2) segment than the previous point: we must cut the curve in 2 parts
		        {
		        	Vector2 mid = new Vector2(f1.x + f2.x, f1.y + f2.y);
		        	mid *= 0.5f;
					//Linear factor for (f1, f2) segment
					ctrlFactor = (mid.x-f1.x)/v2.x;
					//Projection control point, whose x is equal to mid point's x and y corresponds to the mid point of (f1, mid) segment
					v1.y = f1.y + ctrlFactor*v2.y; v1.x = mid.x;
		        	bCurve = new BezierCurve2D(f1, v1, mid);
		        	curves_.Add(bCurve);
		        	keyFrames_.Add(f1);
					//Linear factor for (f2, mid) segment
		        	ctrlFactor = (f2.x-mid.x)/v3.x;
		        	//Same but with (mid, f2) segment
		        	v1.y = f2.y - ctrlFactor*v3.y; v1.x = mid.x;
		        	bCurve = new BezierCurve2D(mid, v1, f2);
		        	curves_.Add(bCurve);
		        	keyFrames_.Add(mid);
		        } else if(v2.y*v3.x-v2.x*v3.y == 0)//(f1, f2) segment and (f2, f3) segment are colinear: just make a straight line from f1 to f2
		        {
					v1.x = f1.x + f2.x; v1.y = f1.y + f2.y;
					v1.x = v1.x*0.5f; v1.y = v1.y*0.5f;//Just get the mean point
					bCurve = new BezierCurve2D(f1, v1, f2);
					curves_.Add(bCurve);
					keyFrames_.Add(f1);
				} else//else get normal intersection point of (f1,f2) and (f2,f3) for control point of (f1,f2)
				{
					// Solves f2 + k*v3 lying on the line from f1 along v2. The control point is
					// where the f1 tangent meets the f2 tangent, so the curve stays smooth at f2.
					float A = v3.y*v2.x - v3.x * v2.y;
					float B = v2.x*(f1.y - f2.y) + v2.y*(f2.x-f1.x);
					float k = B/A;
					v1 = f2 + k*v3;
					bCurve = new BezierCurve2D(f1, v1, f2);
					curves_.Add(bCurve);
					keyFrames_.Add(f1);
				}
		        // The sign of the previous turn is carried forward so the next span can detect an
		        // inflection.
		        f1Side = side;
		        v2.x = v3.x; v2.y = v3.y;
			}
			//Last segment
			ctrlFactor = (f3.x-f2.x)/v2.x*BEZIER_FACTOR;
			v1 = f2 + ctrlFactor*v2;
			bCurve = new BezierCurve2D(f2, v1, f3);
			curves_.Add(bCurve);
			keyFrames_.Add(f2);
			keyFrames_.Add(f3);
		}
		// Outside [min_, max_], getValue clamps to the values of the first and last keys.
		Vector2 v = keyFrames_[0];
		min_ = v.x; minVal_ = v.y;
		v = keyFrames_[keyFrames_.Count-1]; max_ = v.x; maxVal_ = v.y;
	}
	
	public static int OrderKeyframes(Vector2 lhs, Vector2 rhs)
	{
		return lhs.x.CompareTo(rhs.x);
	}

	/// <summary>
	/// The Bézier parameter t is not the curve's x. The first linear guess is refined by bisection
	/// on t. This assumes x rises monotonically along each segment, otherwise the loop may not
	/// terminate.
	/// </summary>
	public float getValue(float ratio)
	{
		if(ratio <= min_)
			return minVal_;
		if(ratio >= max_)
			return maxVal_;
		Vector2 v = new Vector2(), v2 = new Vector2();
		int i = 1, l = keyFrames_.Count;
		for(; i < l; ++i)
		{
			v2 = keyFrames_[i];
			if(v2.x > ratio)
				break;
		}
		--i;//i is always > 0
		v = keyFrames_[i];
		BezierCurve2D curve = curves_[i];
		//Assumption here: all beziers are defined on [0, 1] (ie interpolation parameter)
		float t = (ratio - v.x)/(v2.x - v.x);//t is the mapping of ratio into [0, 1]
		//But the new ratio t is a mapping of the time, not the (x, y) coordinates !!
		//so we must make a projection onto (x, y)
		v = curve.getValue(t);
		if(Mathf.Abs(v.x-ratio) > MIN_ACCEPTABLE_VARIATION)//Here, special care : we approximate t mapping by a dichotomy on t
		{																			//t and x are both increasing, and t is known, we can perform dichotomy
			// l0 is the upper bound and l1 the lower bound of the bracket around t.
			float l0 = 1.0f, l1 = 0;
			do
			{
				if(v.x > ratio)
				{
					l0 = t;
				} else {
					l1 = t;
				}
				t = (l0+l1)/2;
				v = curve.getValue(t);
			} while(Mathf.Abs(v.x - ratio) > MIN_ACCEPTABLE_VARIATION);//We keep going until we get a good approximation
		}
		return v.y;
	}
	
	public float getInvValue(float ratio)
	{
		// Mirrors the ratio about the middle of [min_, max_].
		return getValue(min_ + max_ - ratio);
	}
	
	/// <summary>
	/// Returns clones, so callers cannot change the curves used by getValue.
	/// </summary>
	public List<BezierCurve2D> getCurves()
	{
		List<BezierCurve2D> result = new List<BezierCurve2D>(curves_.Count);
		foreach(BezierCurve2D curve in curves_)
		{
			result.Add(curve.Clone() as BezierCurve2D);
		}
		return result;
	}
}
}//namespace Math
