using UnityEngine;

namespace Math
{
/// <summary>
/// All 2D curves should implement this interface.
/// The two methods allow to discretize the curve
/// </summary>
public interface ICurve2D
{
	/// <summary>
	/// Point on the curve at parameter t. CustomTweener calls it with t in [0, 1].
	/// </summary>
	Vector2 getValue(float t);
	float getApproxLength();
	/// <summary>
	/// A larger precision presumably means a finer discretization.
	/// </summary>
	float getApproxLength(uint precision);
}
}//namespace Math
