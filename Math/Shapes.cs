using UnityEngine;
using System;

namespace Math
{
/// <summary>
/// An interface for 2D areas
/// </summary>
public interface IArea : ICloneable
{
	/// <summary>
	/// The radius of a bounding circle around getPosition, if the implementation defines it that
	/// way.
	/// </summary>
	float getRadius();
	bool containsPos(Vector2 pos);
	Vector2 getPosition();
	void move(Vector2 dist);
	void moveTo(Vector2 pos);
}

public interface ITweener
{
	/// <summary>
	/// The shown implementations clamp the ratio and treat [0, 1] as the normal range.
	/// </summary>
	float getValue(float ratio);
	float getInvValue(float ratio);
}
}//namespace Math
