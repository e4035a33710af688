using System.Collections.Generic;
using Util;
using UnityEngine;

namespace Nav {
  /// <summary>
  /// Paths form a circular doubly linked list; a node that links to itself is unlinked.
  /// </summary>
  public abstract class NavGridPath : IFreeable {

    /** Constructor does default */
    public NavGridPath() {
      next_ = this;
      prev_ = this;
    }

    /** Free */
    ~NavGridPath() {
      // Runs on the finalizer thread at an unpredictable time, touching neighbours that other code
      // may be editing.
      removeFromList();
    }

    /** Set pos */
    public abstract void setPosition(Vector2 pos);

    /** Get pos */
    public abstract Vector2 getPosition();

    /** Get current goal */
    public abstract int getCurrentGoal();

    /** Get the total orientation */
    public abstract float getOrientation();

    /** Move this path */
    public abstract bool move(float distance, ref bool teleported);

    /** Remove goal */
    internal abstract void removeGoal(int goalLayer);

    /** Set trying to goal (only sets if we are going somewhere, but not unreachable */
    internal abstract void addGoal(int goalLayer);

    /** Get the points on the current path */
    public abstract void getPathDots(int numberOfDotsPerCell, out List<Vector2> positions, out List<Util.Pair<Vector2, Vector2>> teleportLinks);

    /** Get the points on the current path */
    public abstract List<NavPathPoint> getPathPoints();

    /** Free */
    public abstract void free();

    /// <summary>
    /// Resets the links to itself, so a second removal is harmless.
    /// </summary>
    internal void removeFromList() {
      prev_.next_ = next_;
      next_.prev_ = prev_;
      prev_ = this;
      next_ = this;
    }

    /// <summary>
    /// Expects o to be unlinked; otherwise its old neighbours keep pointing at it.
    /// </summary>
    internal void addAfter(NavGridPath o) {
      o.next_ = this.next_;
      o.prev_ = this;
      this.next_.prev_ = o;
      this.next_ = o;
    }

    internal void addBefore(NavGridPath o) {
      o.next_ = this;
      o.prev_ = this.prev_;
      this.prev_.next_ = o;
      this.prev_ = o;
    }

    internal NavGridPath prev_;
    internal NavGridPath next_;
  }
}
