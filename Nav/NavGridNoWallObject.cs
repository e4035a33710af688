/*
 * Markers that keep a cell from being walled. Each cell owns an empty sentinel node, and its
 * markers sit in a circular doubly linked list through it, with the cell's count adjusted on every
 * insert and removal. canWall tests whether that list is empty.
 */
using Util;
using UnityEngine;

namespace Nav {
  public class NavGridNoWallObject : IFreeable {

    /** Not in list */
    internal NavGridNoWallObject() {
      next_ = this;
      prev_ = this;
    }

    /** Create */
    internal NavGridNoWallObject(Vector2 pos, NavGrid grid) : this() {
      pos_ = pos;
      grid_ = grid;
      cell_ = grid.getCell(pos);
      cell_.noWallObjs_.addBefore(this);
      ++cell_.noWallObjsCount_;
    }

    /** Set position */
    public void setPosition(Vector2 pos) {
      NavGridCell cell = grid_.getCell(pos);
      // Relinks only when the new position falls in another cell; the position is stored either
      // way.
      if (cell != cell_) {
        removeFromList();
        --cell_.noWallObjsCount_;
        cell_ = cell;
        cell_.noWallObjs_.addBefore(this);
        ++cell_.noWallObjsCount_;
      }
      pos_ = pos;
    }

    /** Get position */
    public Vector2 getPosition() {
      return pos_;
    }

    /** Free */
    public void free() {
      removeFromList();
      --cell_.noWallObjsCount_;
    }

    /// <summary>
    /// Unlinks the node and points both links back at it, so it again looks like an empty list.
    /// </summary>
    private void removeFromList() {
      prev_.next_ = next_;
      next_.prev_ = prev_;
      prev_ = this;
      next_ = this;
    }

    private void addAfter(NavGridNoWallObject o) {
      o.next_ = this.next_;
      o.prev_ = this;
      this.next_.prev_ = o;
      this.next_ = o;
    }

    /// <summary>
    /// Inserting before the sentinel appends the node at the tail of the cell's list.
    /// </summary>
    private void addBefore(NavGridNoWallObject o) {
      o.next_ = this;
      o.prev_ = this.prev_;
      this.prev_.next_ = o;
      this.prev_ = o;
    }

    internal NavGridNoWallObject prev_;
    internal NavGridNoWallObject next_;
    
    protected Vector2 pos_;
    protected NavGrid grid_;
    protected NavGridCell cell_;
  }
}
