/*
 * Enum-like cell patterns. Each description is split on ';' into step paths, and each path becomes
 * a gatherer holding an offset from the centre cell. When more than one rotation is asked for, the
 * constructor builds that many shapes, each rotating the previous one's gatherers by the angle
 * step, and links them in a ring through rotatedShape_. The last shape links back to the first,
 * and with one rotation a shape links to itself.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Util;

namespace Nav {
  public class NavGridCellObjectAreaType : CustomEnum<NavGridCellObjectAreaType> {
    private const string SEP = ";";

    /// <summary>
    /// The empty description splits into a single empty entry, which is skipped, so no gatherer is
    /// added while cellCount_ is 1.
    /// </summary>
    public static readonly NavGridCellObjectAreaType ZERO = new NavGridCellObjectAreaType("0x0", 1, null, "");
    public static readonly NavGridCellObjectAreaType ONE_BY_ONE = new NavGridCellObjectAreaType("1x1", 1, null, "M");
    public static readonly NavGridCellObjectAreaType TWO_BY_TWO = new NavGridCellObjectAreaType("2x2", 4, NavGridRotationAngle.R_90, "M;R;D;DR");
    public static readonly NavGridCellObjectAreaType THREE_BY_THREE = new NavGridCellObjectAreaType("3x3", 1, null, "M;L;R;U;D;DR;DL;UR;UL");
    /// <summary>
    /// Thirteen cells: the 3x3 block plus the cells two steps straight up, down, left and right,
    /// such as "U,U".
    /// </summary>
    public static readonly NavGridCellObjectAreaType RANGE_TWO = new NavGridCellObjectAreaType("rng2", 1, null, "M;L;R;U;D;DR;DL;UR;UL;U,U;D,D;L,L;R,R");
    public static readonly NavGridCellObjectAreaType DIAGS_TWO = new NavGridCellObjectAreaType("diag2", 1, null, "DR;DL;UR;UL");
    public static readonly NavGridCellObjectAreaType SIZE = new NavGridCellObjectAreaType();

    /** For building enum! */
    private NavGridCellObjectAreaType() : base(null) {
    }

    /** For generating */
    public NavGridCellObjectAreaType(string name, int rotations, NavGridRotationAngle rotationAngle, string shapeDesc) : base(name) {
      this.angle_ = 0;
      string[] shapeStrs = Regex.Split(shapeDesc, SEP);
      cellCount_ = shapeStrs.Length;
      for (int j = 0; j < cellCount_; ++j) {
        string shapeStr = shapeStrs[j];
        if("" != shapeStr) {
          NavGridCellGatherer gath = new NavGridCellGatherer(shapeStr);
          cellGatherers_.Add(gath);
        }
      }
      NavGridCellObjectAreaType next = this;
      while (1 < rotations) {
        // Each pass rotates the previous shape's gatherers again; with four rotations and an angle
        // step of 90, the angles are 0, 90, 180 and 270, wrapped by % 360.
        next.rotatedShape_ = new NavGridCellObjectAreaType();
        next.rotatedShape_.angle_ = next.angle_ + rotationAngle.angle_;
        next.rotatedShape_.angle_ %= 360;
        next.rotatedShape_.cellCount_ = cellCount_;
        for (int j = 0; j < cellCount_; ++j) {
          NavGridCellGatherer gath = next.cellGatherers_[j];
          NavGridCellGatherer rot = gath.getRotation(rotationAngle);
          next.rotatedShape_.cellGatherers_.Add(rot);
        }
        next = next.rotatedShape_;
        --rotations;
      }
      // Closes the ring, which getAllRotations relies on to stop.
      next.rotatedShape_ = this;
    }

    /** Get the angle of the shape (not of the raviolis!) */
    public float getAngle() {
      return angle_;
    }

    /** Get the rotated shape */
    public NavGridCellObjectAreaType getRotatedShape() {
      return rotatedShape_;
    }

    /** Get all rotations */
    public List<NavGridCellObjectAreaType> getAllRotations() {
      List<NavGridCellObjectAreaType> rotations = new List<NavGridCellObjectAreaType>();
      rotations.Add(this);
      // Walks the ring until it comes back to this shape.
      for (NavGridCellObjectAreaType rot = rotatedShape_; !object.ReferenceEquals(rot, this); rot = rot.rotatedShape_) {
        rotations.Add(rot);
      }
      return rotations;
    }

    /** Get number of cells of the area */
    public int getCellCount() {
      return cellCount_;
    }

    internal int cellCount_;

    internal float angle_;
    internal List<NavGridCellGatherer> cellGatherers_ = new List<NavGridCellGatherer>();

    private NavGridCellObjectAreaType rotatedShape_;
  }
}
