/*
 * Emits particles at random points along the outline of a closed polygon. The constructor, or the
 * Acceleration load callback once Points are loaded, precomputes each edge's unit direction, the
 * running distance to each vertex and the perimeter including the closing edge. emit draws a
 * random distance within that perimeter, walks the running distances to find its edge and
 * interpolates a local position. It then applies the emitter's rotation, scale and position and
 * samples the start speed and acceleration. Clone copies the precomputed lists so the copies do
 * not share them.
 */
using UnityEngine;
using System.Collections.Generic;
using Loading;
using Math;
using Util;

namespace Gfx
{
  public class ParticleEmitterOuterShape : ParticleEmitter
  {
    private bool orient_;
    private Vector2 gravity_;
    private Range acceleration_;
    private Range initialSpeed_;

    private List<Vector2> points_;
    /// <summary>
    /// dirs_[0] points from the last vertex to the first, so it covers the closing edge.
    /// </summary>
    private List<Vector2> dirs_; // dirs_[i] is orientation!!! of point i to point i-1
    private List<float> dists_; // dists_[i] is total dist from first point to point i
    /// <summary>
    /// Includes the closing edge and is the upper bound of emit's random distance.
    /// </summary>
    private float perimeter_;

    private ParticleEmitterOuterShape()
    {

    }

    public ParticleEmitterOuterShape(List<Vector2> points, bool orientParticles, Vector2 gravity, Range initialSpd, Range accel)
    {
      points_ = new List<Vector2>(points);
      dists_ = new List<float>();
      dirs_ = new List<Vector2>();
      orient_ = orientParticles;
      acceleration_ = accel;
      gravity_ = gravity;
      initialSpeed_ = initialSpd;

      perimeter_ = 0f;

      // compute distances and directions
      Vector2 prv = points_.Last();
      // The first loop pass adds exactly this length, so subtracting it makes dists_[0] zero; for
      // the square (0,0),(1,0),(1,1),(0,1), dists_ is 0,1,2,3 and perimeter_ is 4.
      float firstDist = points_[0].Dist(prv);
      foreach (Vector2 p in points_)
      {
        Vector2 dir = p - prv;
        float mag = dir.magnitude;
        // Repeated consecutive points give a zero-length edge, whose direction stays the zero
        // vector instead of dividing by zero.
        if (mag > 0f)
          dir /= mag;
        dirs_.Add(dir);
        perimeter_ += mag;
        dists_.Add((perimeter_) - firstDist);
        prv = p;
      }
    }

    private ParticleEmitterOuterShape(ParticleEmitterOuterShape o) : base(o)
    {
      points_ = new List<Vector2>(o.points_);
      dists_ = new List<float>(o.dists_);
      dirs_ = new List<Vector2>(o.dirs_);
      orient_ = o.orient_;
      acceleration_ = o.acceleration_;
      gravity_ = o.gravity_;
      initialSpeed_ = o.initialSpeed_;
      perimeter_ = o.perimeter_;
    }

    private static List<Loadable> GetLoadableParams()
    {
      List<Loadable> loadables = new List<Loadable>();
      loadables.Add(LoadableList.CreateInstance<Vector2>("Points", null, LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterShape, List<Vector2>>("points_")));
      loadables.Add(LoadableBool.CreateInstance("OrientParticles", true, LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterShape, bool>("orient_")));
      loadables.Add(LoadableVector2.CreateInstance("Gravity", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterShape, Vector2>("gravity_")));
      loadables.Add(LoadableRange.CreateInstance("InitialSpeed", Range.ZERO, LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterShape, Range>("initialSpeed_")));
      loadables.Add(LoadableRange.CreateInstance("Acceleration", Range.ZERO, SetAcceleration));
      return loadables;
    }

    /// <summary>
    /// Runs when Acceleration is loaded; besides ordering both ranges it rebuilds the edge data
    /// from points_, so points_ must already hold the loaded list with at least one point.
    /// </summary>
    private static void SetAcceleration(object target, Range val)
    {

      ParticleEmitterOuterShape container = (target as ParticleEmitterOuterShape);
      container.acceleration_ = val;
      container.dists_ = new List<float>();
      container.dirs_ = new List<Vector2>();

      container.acceleration_.order();
      container.initialSpeed_.order();

      container.perimeter_ = 0f;

      // compute distances and directions
      Vector2 prv = container.points_.Last();
      float firstDist = container.points_[0].Dist(prv);
      foreach (Vector2 p in container.points_)
      {
        Vector2 dir = p - prv;
        float mag = dir.magnitude;
        if (mag > 0f)
          dir /= mag;
        container.dirs_.Add(dir);
        container.perimeter_ += mag;
        container.dists_.Add((container.perimeter_) - firstDist);
        prv = p;
      }
    }

    internal override Particle emit(Graphic graphic, float lifeTime, float killTime)
    {
      // interpolate 
      float goal = RandomMgr.Instance.gen_.randFloatUpto(perimeter_);
      int i = 1, end = points_.Count;
      // Stops at the first vertex whose distance reaches goal, then steps back one; a goal past
      // the last vertex leaves i on the last vertex, which selects the closing edge. For the
      // square with goal 3.5, i ends at 3.
      while (i < end && dists_[i] < goal)
        ++i;
      --i;

      Vector2 prv = points_[i];

      // dirs_[i + 1] is the direction of the edge leaving point i, and the modulo wraps the last
      // vertex to dirs_[0]; the square example gives (0,1) + (0,-1) * 0.5 = (0,0.5).
      Vector2 emitPos = prv + (dirs_[(i + 1) % points_.Count] * (goal - dists_[i]));
      // The angle comes from the local position vector before the transform, so adding angle_
      // below keeps it matched to the rotated position.
      float ang = emitPos.GetOrientation();

      // rotate based on spawn
      emitPos = emitPos.RotateCopy(angle_);
      emitPos *= scale_;
      emitPos += pos_;
      ang += angle_;

      float r = RandomMgr.Instance.gen_.randFloat();
      float start = initialSpeed_.getValue(r) * scale_;
      // Separate random draws are used for the start speed and the acceleration, and both are
      // scaled like the position.
      r = RandomMgr.Instance.gen_.randFloat();
      float change = acceleration_.getValue(r) * scale_;

      return new Particle(graphic, emitPos, lifeTime, killTime, ang, start, change, gravity_, orient_);
    }

    public override System.Object Clone()
    {
      return new ParticleEmitterOuterShape(this);
    }
  }
}
