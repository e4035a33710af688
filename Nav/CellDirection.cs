/*
 * Named one-cell grid steps, each registered by name in a static dictionary and numbered in
 * creation order, so other code can look them up by string or index arrays by val_.
 */
using System.Collections.Generic;

namespace Nav {
  public class CellDirection {
    /// <summary>
    /// Creation-order index: MAIN gets 0, DOWN_LEFT gets 8, and SIZE gets 9, one past the last
    /// named direction.
    /// </summary>
    public readonly int val_ = NextVal++;

    /** Constructor */
    public CellDirection(string name, int xDiff, int yDiff) {
      if (null != name) {
        // Dictionary.Add throws on a repeated name, so each name can register only once.
        StringCast.Add(name, this);
        this.xDiff_ = xDiff;
        this.yDiff_ = yDiff;
      }
    }

    internal int xDiff_;
    internal int yDiff_;
    
    internal static CellDirection GetCellDirection(string name) {
      return StringCast[name];
    }

    /// <summary>
    /// Declared before the direction instances because static initializers run in textual order,
    /// and the dictionary must exist when each instance registers itself.
    /// </summary>
    private static Dictionary<string, CellDirection> StringCast = new Dictionary<string, CellDirection>();

    private static int NextVal = 0;

    internal static readonly CellDirection MAIN = new CellDirection("M", 0, 0);

    /// <summary>
    /// UP subtracts a row and DOWN adds one; RIGHT and LEFT add and subtract a column.
    /// </summary>
    internal static readonly CellDirection UP = new CellDirection("U", 0, -1);
    internal static readonly CellDirection DOWN = new CellDirection("D", 0, 1);
    internal static readonly CellDirection RIGHT = new CellDirection("R", 1, 0);
    internal static readonly CellDirection LEFT = new CellDirection("L", -1, 0);

    internal static readonly CellDirection UP_RIGHT = new CellDirection("UR", 1, -1);
    internal static readonly CellDirection UP_LEFT = new CellDirection("UL", -1, -1);
    internal static readonly CellDirection DOWN_RIGHT = new CellDirection("DR", 1, 1);
    internal static readonly CellDirection DOWN_LEFT = new CellDirection("DL", -1, 1);

    internal static CellDirection SIZE = new CellDirection(null, 0, 0);
  }
}
