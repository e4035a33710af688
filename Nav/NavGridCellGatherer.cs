/*
 * Turns a comma-separated path of named steps into a cell offset from a centre cell, keeping the
 * steps so that a rotated copy can map each step and sum again. "U,U" gives (0, -2); an empty
 * description gives (0, 0) and no steps.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Nav {
  public class NavGridCellGatherer {

    /** Basic Constructor */
    public NavGridCellGatherer() : this("") {
    }

    /** Constructor that gives a desc of the path */
    public NavGridCellGatherer(string description) {
      if ("" != description) {
        string[] strDirs = Regex.Split(description, ",");
        int size = strDirs.Length;
        for (int i = 0; i < size; ++i) {
          string strDir = strDirs[i];
          // An unknown step name throws from the dictionary lookup.
          CellDirection dir = CellDirection.GetCellDirection(strDir);
          xDiff_ += dir.xDiff_;
          yDiff_ += dir.yDiff_;
          dirs_.Add(dir);
        }
      }
    }

    internal int xDiff_ = 0;
    internal int yDiff_ = 0;

    /** The actual rotation */
    internal NavGridCellGatherer getRotation(NavGridRotationAngle rotationAngle) {
      NavGridCellGatherer gatherer = new NavGridCellGatherer();
      int size = dirs_.Count;
      for (int i = 0; i < size; ++i) {
        CellDirection dir = dirs_[i];
        // rotations_ is indexed by each direction's creation-order val_.
        CellDirection rot = rotationAngle.rotations_[dir.val_];
        gatherer.xDiff_ += rot.xDiff_;
        gatherer.yDiff_ += rot.yDiff_;
        gatherer.dirs_.Add(rot);
      }
      return gatherer;
    }

    private List<CellDirection> dirs_ = new List<CellDirection>();
  }
}
