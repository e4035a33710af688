/*
 * Builds a rectangular grid of square cells, each linked to its four neighbours, and keeps for
 * every goal layer a per-cell cost to that layer's goal plus the cell it steps toward. Goal
 * objects sit in an ordered list whose index is their layer. Adding or removing one grows or
 * shrinks every cell's pathInfos_ list, tells each registered path and listener, and recomputes
 * all layers through updatePaths. dirty() only sets a flag, which the cost and walling queries
 * check so they can recompute before reading. Other helpers map world positions to cells, gather
 * cells under offsets or a collision shape, test whether new obstacles would cut no-wall cells off
 * from a goal, and walk a segment cell by cell looking for obstacles.
 */
using System.Collections.Generic;
using Collision;
using Math;
using UnityEngine;
using Util;

namespace Nav
{
public class NavGrid
{
    // some constants for uninitalized pathing weights
    private const float DEFAULT_G = float.MaxValue;

    /// <summary>
    /// Goals in layer order: the index of a goal here is its layer and the index into each cell's
    /// pathInfos_. createGoalObject and removeGoalObject keep each goal's layer_ equal to that
    /// index.
    /// </summary>
    private List<NavGridGoalObject> goals_;
    /// <summary>
    /// Head of a circular list of paths. It is walked through next_ until the walk returns to
    /// paths_, so the head itself is never treated as a live path.
    /// </summary>
    private NavGridPath paths_;

    /// <summary>
    /// Listeners told the layer index whenever a goal is inserted or removed.
    /// </summary>
    private List<INavGridGoalListener> goalListeners_;

    private Vector2 center_;
    private int rows_;
    private int cols_;
    /// <summary>
    /// rows_ * cols_, the length of cells_ and the bound used by every index check.
    /// </summary>
    private int cellCount_;
    /// <summary>
    /// During construction this holds the x of the first cell centre. The constructor then resets
    /// it to the grid's minimum x, which is what getCell and the area helpers subtract.
    /// </summary>
    private float minPosX_;
    private float minPosY_;
    internal float cellSize_;
    internal float halfSize_;
    /// <summary>
    /// Half a cell on both axes, so cellShape_ is a square one cell wide.
    /// </summary>
    internal Vector2 cellExtents_;
    /// <summary>
    /// A single square polygon that getCellsInShape moves onto each candidate cell in turn, so its
    /// position after a call is the last cell tested.
    /// </summary>
    private CollisionPoly cellShape_;
    /// <summary>
    /// Number of goal layers, kept equal to goals_.Count by the goal add and remove methods.
    /// </summary>
    internal int layers_;

    /// <summary>
    /// Scratch vector reused by the constructor and the area helpers. It is static, so every grid
    /// writes to the same instance.
    /// </summary>
    private static Vector2 CellPos = new Vector2();

    /// <summary>
    /// Obstacles that wallsOff creates for its test and frees before it returns.
    /// </summary>
    private static List<NavGridCellObject> TempObstacles = new List<NavGridCellObject>();

    /// <summary>
    /// Set by dirty() and cleared at the start of updatePaths. getDistanceFromGoal, isWalled and
    /// isWalledPos recompute first when it is set.
    /// </summary>
    internal bool dirty_ = false;

    /// <summary>
    /// Grid bounds. l_ and t_ are the smallest x and y. Row index grows with y, so down_ is the
    /// cell with the larger y.
    /// </summary>
    internal AABBox dims_ = new AABBox();
    internal AABBox clampingDims_ = new AABBox();

    /// <summary>
    /// Head of the open queue used by updatePaths. Its next_ is the first queued cell, and the
    /// queue is empty when next_ is null. It is static, so all grids share it.
    /// </summary>
    private static NavGridCell openCells_ = new NavGridCell();
    /// <summary>
    /// Tail of the open queue. A cell is queued when its next_ is non-null or it is this tail, so
    /// both are checked before a cell is appended.
    /// </summary>
    private static NavGridCell openCellsEnd_;

    /// <summary>
    /// Cells in row-major order: index = row * cols_ + col.
    /// </summary>
    private List<NavGridCell> cells_;

    public NavGrid(float cellSize, int rowCount, int colCount) : this(cellSize, rowCount, colCount, new Vector2())
    {

    }

    /// <summary>
    /// Lays out the cells around centerPos, links neighbours, marks the perimeter and computes
    /// paths. No goals exist yet, so the first updatePaths does no work.
    /// </summary>
    public NavGrid(float cellSize, int rowCount, int colCount, Vector2 centerPos)
    {
        rows_ = rowCount;
        cols_ = colCount;

        cellSize_ = cellSize;
        
        halfSize_ = cellSize * 0.5f;
        cellExtents_.x = halfSize_;
        cellExtents_.y = cellExtents_.x;
        cellShape_ = new CollisionPoly(Vector2Util.ZERO, cellExtents_);
        
        // minCorner is the minimum corner of the grid. Example: 4 columns of size 2 around x=0 give
        // a minimum of -4 and cell centres at -3, -1, 1 and 3.
        Vector2 minCorner = new Vector2(centerPos.x - colCount * halfSize_, centerPos.y - rowCount * halfSize_);

        // set dims
        center_.x = centerPos.x;
        center_.y = centerPos.y;
        minPosX_ = minCorner.x + halfSize_;
        minPosY_ = minCorner.y + halfSize_;
        layers_ = 0;

        // The first pair of arguments is the x range and the second the y range. The y minimum
        // lands in t_.
        dims_.reset(minCorner.x, minCorner.x + cellSize * colCount, minCorner.y, minCorner.y + cellSize * rowCount);
        
        // The clamping box is shrunk a thousandth of a cell so a clamped position never lands on the
        // far boundary. A position exactly on that boundary would floor to a row or column outside
        // the grid.
        clampingDims_ = dims_;
        clampingDims_.erode(cellSize * 0.001f);
        
        // create cells
        cellCount_ = rows_ * cols_;

        cells_ = new List<NavGridCell>(cellCount_);

        int nodeIndex = 0;
        NavGridCell node;

        // Each new cell links back to the cell above (index - cols_) and the one to its left
        // (index - 1) and sets their reverse links. Once the loop ends, every neighbour pair is
        // linked both ways.
        for (int row = 0; row < rows_; row++)
        {
            CellPos.y = minPosY_ + row * cellSize_;
            for (int col = 0; col < cols_; col++)
            {
                CellPos.x = minPosX_ + col * cellSize_;

                // Vector2 is a struct, so each cell receives its own copy of the shared CellPos.
                node = new NavGridCell(this, CellPos, col, row);

                if (row > 0)
                {
                    node.up_ = cells_[nodeIndex - cols_];
                    node.up_.down_ = node;
                }

                if (col > 0)
                {
                    node.left_ = cells_[nodeIndex - 1];
                    node.left_.right_ = node;
                }

                cells_.Add(node);

                nodeIndex++;
            }
        }

        // set isEdge
        node = cells_[0];
        // Walks the perimeter clockwise from cells_[0]: right along row 0, down the last column,
        // left along the last row, then up the first column back to cells_[0]. Every cell touched
        // is marked isEdge_. updatePaths relies on this, because only edge cells check their
        // neighbours for null.
        while (node.right_ != null)
        {
            node.right_.isEdge_ = true;
            node = node.right_;
        }
        while (node.down_ != null)
        {
            node.down_.isEdge_ = true;
            node = node.down_;
        }
        while (node.left_ != null)
        {
            node.left_.isEdge_ = true;
            node = node.left_;
        }
        while (node.up_ != null)
        {
            node.up_.isEdge_ = true;
            node = node.up_;
        }

        // fix the minPos
        minPosX_ = dims_.l_;
        // From here on both minPos fields are the grid's minimum corner. getCell can then floor
        // (pos - min) / cellSize_ directly into a column and row.
        minPosY_ = dims_.t_;

        goals_ = new List<NavGridGoalObject>();

        // A bare path object that only serves as the list head. Created paths are linked in around
        // it.
        paths_ = new NavGridPathCollisions();

        updatePaths();

        goalListeners_ = new List<INavGridGoalListener>();
    }

    public Vector2 getCenter()
    {
        return center_;
    }

    public float getCellSize()
    {
        return cellSize_;
    }

    public int getColumns()
    {
        return cols_;
    }

    public int getRows()
    {
        return rows_;
    }

    public AABBox getBounds()
    {
        return dims_;
    }

    public bool isInBounds(Vector2 pos)
    {
        return dims_.containsPos(pos);
    }

    /// <summary>
    /// The path is linked into paths_ so that later goal insertions and removals reach it through
    /// addGoal and removeGoal.
    /// </summary>
    public NavGridPath createPath(Vector2 startPos, int startGoal, bool allowWalling, float minimumMoveRatio)
    {
        NavGridPathCollisions path = new NavGridPathCollisions(startPos, startGoal, this, allowWalling, minimumMoveRatio);
        paths_.addBefore(path);
        return path;
    }

    public NavGridPath createPathIgnoreCollisions(Vector2 startPos, int startGoal)
    {
        NavGridPathNoCollisions path = new NavGridPathNoCollisions(startPos, startGoal, this);
        paths_.addBefore(path);
        return path;
    }

    public NavGridNoWallObject createNoWallObject(Vector2 pos)
    {
        return new NavGridNoWallObject(pos, this);
    }

    /// <summary>
    /// Inserts the goal at a layer, shifts the later goals back by one, adds one path info per
    /// cell, informs paths and listeners of the new layer, and recomputes every layer.
    /// </summary>
    public NavGridGoalObject createGoalObject(Vector2 pos, bool precedable)
    {
        NavGridGoalObject obj = new NavGridGoalObject(pos, precedable, this);

        // create a new layer for the goal if not precedable
        int layer = 0;
        // The new goal goes in front of the first goal whose precedable_ is false. Example: goals
        // [P, P, N] with P precedable stop the loop at 2, so the list becomes [P, P, new, N]. With
        // no goals, or all precedable, it is appended.
        for (; layer < layers_; layer++)
        {
            if (!goals_[layer].precedable_)
                break;
        }
        goals_.Insert(layer, obj);
        obj.layer_ = layer;
        layers_++;

        // shift all goals after back
        for (layer++; layer < layers_; layer++)
        {
            // The goals now after the new one moved up one index, so their stored layer_ follows.
            goals_[layer].layer_++;
        }

        // add a new path info for this goal
        for (int i = 0; i < cellCount_; i++)
        {
            // The new info is appended rather than inserted at the layer. updatePaths rewrites
            // every layer's infos in index order, so the values follow the layers after the
            // recompute.
            NavGridCell node = cells_[i];
            node.pathInfos_.Add(new NavGridCellPathInfo());
        }

        // add this goal to all the paths
        NavGridPath path = paths_.next_;
        while (path != paths_)
        {
            // Each path gets the layer index, not the goal object.
            path.addGoal(obj.layer_);
            path = path.next_;
        }

        int size = goalListeners_.Count;
        INavGridGoalListener listener;
        for (int i = 0; i < size; i++)
        {
            listener = goalListeners_[i];
            listener.onGoalAdded(obj.layer_);
        }

        updatePaths();

        return obj;
    }

    /// <summary>
    /// The goal must be in goals_. Otherwise IndexOf returns -1 and RemoveAt throws, after layers_
    /// has already been decremented.
    /// </summary>
    internal void removeGoalObject(NavGridGoalObject goalObject)
    {
        layers_--;
        int layer = goals_.IndexOf(goalObject);
        goals_.RemoveAt(layer);

        // pop a path info
        for (int i = 0; i < cellCount_; i++)
        {
            NavGridCell node = cells_[i];
            // Drops one info from each cell. As with insertion, the surviving infos are rewritten
            // by the updatePaths at the end.
            ListUtil.Pop(node.pathInfos_);
        }

        // remove this goal from all the paths
        NavGridPath path = paths_.next_;
        while (path != paths_)
        {
            path.removeGoal(layer);
            path = path.next_;
        }

        int size = goalListeners_.Count;
        INavGridGoalListener listener;
        for (int i = 0; i < size; i++)
        {
            listener = goalListeners_[i];
            listener.onGoalRemoved(layer);
        }
        // move all goals after up to maintain order
        for (; layer < layers_; layer++)
        {
            // Goals that followed the removed one now sit one index lower, so their layer_ is
            // decremented to match. Paths and listeners above already received the old index.
            goals_[layer].layer_--;
        }

        updatePaths();
    }

    internal int getGoalLayer(NavGridGoalObject goalObject)
    {
        return goals_.IndexOf(goalObject);
    }

    public int getNumberOfGoalLayers()
    {
        return goals_.Count;
    }

    public float getDistanceFromGoal(Vector2 pos)
    {
        return getDistanceFromGoal(pos, 0);
    }

    /// <summary>
    /// Cost from pos to the goal of currentGoal, plus the cost of each later goal chain. pos must
    /// lie inside the grid, since getCell returns null outside it.
    /// </summary>
    public float getDistanceFromGoal(Vector2 pos, int currentGoal)
    {
        if (dirty_) updatePaths();

        NavGridCell cell = getCell(pos);
        NavGridCellPathInfo pathInfo = cell.pathInfos_[currentGoal];

        // The offset from pos after subtracting the halfPos_ of both this cell and its toGoal_
        // cell. Its length is divided by cellSize_ and multiplied by the cell's moveWeight_,
        // giving a partial step in the same units as g_.
        float diffX = pos.x - pathInfo.toGoal_.halfPos_.x - cell.halfPos_.x;
        float diffY = pos.y - pathInfo.toGoal_.halfPos_.y - cell.halfPos_.y;
        float dist = (diffX * diffX) + (diffY * diffY);
        dist = Mathf.Sqrt(dist) * cell.moveWeight_ / cellSize_;
        dist += pathInfo.g_;

        int maxLayer = layers_ - 1;

        // Adds the cost from each goal to the next one. Example with 3 layers and currentGoal 0:
        // the g_ of goal 0's cell in layer 1, then the g_ of goal 1's cell in layer 2.
        for (int i = currentGoal; i < maxLayer; i++)
        {
            NavGridGoalObject goalObject = goals_[i];
            pathInfo = goalObject.cell_.pathInfos_[i + 1];
            dist += pathInfo.g_;
        }

        return dist;
    }

    public void addGoalListener(INavGridGoalListener listener)
    {
        goalListeners_.Add(listener);
    }

    public void removeGoalListener(INavGridGoalListener listener)
    {
        goalListeners_.Remove(listener);
    }

    /// <summary>
    /// Returns null outside the grid. Example: cellSize 2 and minimum x -4 put x = 1.5 in column
    /// floor(5.5 / 2) = 2.
    /// </summary>
    public NavGridCell getCell(Vector2 pos)
    {
        float posXTrans = pos.x - minPosX_;
        float posYTrans = pos.y - minPosY_;

        int col = Mathf.FloorToInt(posXTrans / cellSize_);
        int row = Mathf.FloorToInt(posYTrans / cellSize_);

        int index = row * cols_ + col;
        
        // The column tests stop wrap-around. With 4 columns, row 1 and col -1 give index 3, which
        // is in range but lies in row 0, so the col < 0 test rejects it. Rows outside the grid
        // push index below 0 or past cellCount_.
        if (index < 0 || index >= cellCount_ || col >= cols_ || col < 0)
            return null;
        else
        {
            return cells_[index];
        }
    }

    /// <summary>
    /// Same bounds rule as the position overload, using row and column directly.
    /// </summary>
    public NavGridCell getCell(int row, int col)
    {
        int index = row * cols_ + col;

        if (index < 0 || index >= cellCount_ || col >= cols_ || col < 0)
            return null;
        else
        {
            return cells_[index];
        }
    }

    public List<NavGridCell> getCells()
    {
        // A copy, so callers can change the list without altering the grid's cells.
        return new List<NavGridCell>(cells_);
    }

    public NavGridCell getGoalCell()
    {
        return getGoalCell(0);
    }

    public NavGridCell getGoalCell(int goalIndex)
    {
        // goalIndex is a layer index. There is no range check, so an index outside goals_ throws.
        return goals_[goalIndex].cell_;
    }

    public List<NavGridCell> getGoalCells()
    {
        List<NavGridCell> cells = new List<NavGridCell>();
        
        int size = goals_.Count;
        NavGridGoalObject goalObject;
        for (int i = 0; i < size; i++)
        {
            goalObject = goals_[i];

            cells.Add(goalObject.cell_);
        }

        return cells;
    }

    public List<NavGridCell> getLinkCells()
    {
        List<NavGridCell> cells = new List<NavGridCell>();

        for (int i = 0; i < cellCount_; i++)
        {
            NavGridCell cell = cells_[i];
            // Only cells with a teleport link are returned.
            if (cell.teleportLink_ != null)
            {
                cells.Add(cell);
            }
        }

        return cells;
    }

    /// <summary>
    /// Appends to cellsOut the cell under each gatherer offset (offsets in cells from pos).
    /// cellsOut is not cleared first. Returns false if any offset falls outside the grid, while
    /// still adding the offsets that fall inside.
    /// </summary>
    public bool getCellsInArea(Vector2 pos, NavGridCellObjectAreaType area, ref List<NavGridCell> cellsOut)
    {
        bool bValid = true;

        int size = area.cellGatherers_.Count;
        for (int i = 0; i < size; i++)
        {
            NavGridCellGatherer gatherer = area.cellGatherers_[i];

            CellPos.x = pos.x + gatherer.xDiff_ * cellSize_;
            CellPos.y = pos.y + gatherer.yDiff_ * cellSize_;

            float posXTrans = CellPos.x - minPosX_;
            float posYTrans = CellPos.y - minPosY_;

            int col = Mathf.FloorToInt(posXTrans / cellSize_);
            int row = Mathf.FloorToInt(posYTrans / cellSize_);

            int index = row * cols_ + col;

            // Same wrap-around and range test as getCell.
            if (index < 0 || index >= cellCount_ || col >= cols_ || col < 0)
                bValid = false;
            else
            {
                NavGridCell cell = cells_[index];
                cellsOut.Add(cell);
            }
        }

        return bValid;
    }

    /// <summary>
    /// Averages the centres of the cells under each offset. Example: cellSize 2, minimum x -4, pos
    /// x 0.3, offsets 0 and 1. x = 0.3 falls in column 2 with centre 1, and x = 2.3 in column 3
    /// with centre 3, so the centre x is 2.
    /// </summary>
    public Vector2 getAreaCenter(Vector2 pos, NavGridCellObjectAreaType area)
    {
        Vector2 center = new Vector2();

        int size = area.cellGatherers_.Count;
        for (int i = 0; i < size; i++)
        {
            NavGridCellGatherer gatherer = area.cellGatherers_[i];

            CellPos.x = pos.x + gatherer.xDiff_ * cellSize_;
            CellPos.y = pos.y + gatherer.yDiff_ * cellSize_;

            float posXTrans = CellPos.x - minPosX_;
            float posYTrans = CellPos.y - minPosY_;

            int col = Mathf.FloorToInt(posXTrans / cellSize_);
            int row = Mathf.FloorToInt(posYTrans / cellSize_);

            // No bounds check here, so offsets outside the grid contribute the centre their cell
            // would have if the grid extended that far.
            center.x += minPosX_ + col * cellSize_ + halfSize_;
            center.y += minPosY_ + row * cellSize_ + halfSize_;
        }

        if (size > 0)
        {
            center.x /= size;
            center.y /= size;

            return center;
        }

        // An area with no gatherers yields pos unchanged.
        return pos;
    }

    /// <summary>
    /// Converts the shape's bounds into a row and column range, then keeps only the cells whose
    /// square actually collides with the shape.
    /// </summary>
    public List<NavGridCell> getCellsInShape(CollisionShape shape)
    {
        List<NavGridCell> cells = new List<NavGridCell>();

        AABBox bounds = shape.getBounds();

        // Floor for the low edges and ceiling for the high edges can take in one extra row or
        // column. Extra cells are harmless because each candidate passes the collision test below.
        int botRow = Mathf.CeilToInt((bounds.b_ - dims_.t_) / cellSize_);
        int rightCol = Mathf.CeilToInt((bounds.r_ - dims_.l_) / cellSize_);

        int topRow = Mathf.FloorToInt((bounds.t_ - dims_.t_) / cellSize_);
        int leftCol = Mathf.FloorToInt((bounds.l_ - dims_.l_) / cellSize_);

        // Only the far side is clamped high and the near side low. A shape wholly outside the grid
        // leaves top above bottom or left above right, so the loops run zero times.
        if (botRow >= rows_) botRow = rows_ - 1;
        if (rightCol >= cols_) rightCol = cols_ - 1;

        if (topRow < 0) topRow = 0;
        if (leftCol < 0) leftCol = 0;

        for (int row = topRow; row <= botRow; row++)
        {
            int rowOffset = row * cols_;
            for (int col = leftCol; col <= rightCol; col++)
            {
                int index = rowOffset + col;
                NavGridCell cell = cells_[index];
                // Moves the shared square onto the cell centre before testing.
                cellShape_.moveTo(cell.pos_);
                if (shape.collidesWith(cellShape_))
                    cells.Add(cell);
            }
        }

        return cells;
    }

    /// <summary>
    /// Defers recomputation to the next query that checks dirty_.
    /// </summary>
    internal void dirty()
    {
        dirty_ = true;
    }
    /// <summary>
    /// Test to see if the grid is walled in by no wall objects.
    /// </summary>
    /// <returns>True if the grid is walled.</returns>
    public bool isWalled()
    {
        if (dirty_) updatePaths();

        bool walled = false;

        for (int i = 0; i < cellCount_; i++)
        {
            NavGridCell node = cells_[i];
            // noWallObjs_ is a circular list whose head points to itself when empty, so this is
            // true only for cells holding a no-wall object.
            if (node.noWallObjs_.next_ != node.noWallObjs_)
            {
                for (int layer = 0; layer < layers_; layer++)
                {
                    NavGridCellPathInfo pathInfo = node.pathInfos_[layer];
                    // Returns on the first such cell with a cost above the threshold on any layer.
                    if (pathInfo.g_ > NavGridCellPathInfo.MIN_WALLED_OFF_G_VALUE)
                    {
                        walled = true;
                        break;
                    }
                }
                if (walled) break;
            }
        }

        return walled;
    }

    /// <summary>
    /// Test to see if this position is walled off by no wall objects.
    /// </summary>
    public bool isWalledPos(Vector2 pos)
    {
        return isWalledPos(pos, 0);
    }

    /// <summary>
    /// Test to see if this position will be connected to the paths for this goal if no wall objects are added.
    /// </summary>
    public bool isWalledPos(Vector2 pos, int currentGoal)
    {
        // pos must be inside the grid; getCell returns null otherwise.
        if (dirty_) updatePaths();
        
        NavGridCell cell = getCell(pos);
        // An obstacle cell counts as walled regardless of its cost.
        if (cell.isObstacle())
            return true;

        NavGridCellPathInfo pathInfo = cell.pathInfos_[currentGoal];
        return pathInfo.g_ >= NavGridCellPathInfo.MIN_WALLED_OFF_G_VALUE;
    }

    /// <summary>
    /// Reports whether turning these cells into obstacles would leave some no-wall cell with a cost
    /// above MIN_WALLED_OFF_G_VALUE on any layer.
    /// </summary>
    public bool wallsOff(List<NavGridCell> obstacleCells)
    {
        // test first if there are no wall objects in the cells
        int size = obstacleCells.Count;
        for (int i = 0; i < size; i++)
        {
            NavGridCell cell = obstacleCells[i];
            // A candidate cell already holding a no-wall object counts as walling at once, and no
            // obstacles are placed.
            if (cell.noWallObjs_.next_ != cell.noWallObjs_)
            {
                return true;
            }
        }

        size = obstacleCells.Count;
        for (int i = 0; i < size; i++)
        {
            NavGridCell cell = obstacleCells[i];
            // A temporary obstacle is placed at each cell centre, so the recompute below sees all
            // of them together.
            NavGridCellObject obstacle = NavGridCellObjectArea.CreateObstacle(this, cell.pos_);
            TempObstacles.Add(obstacle);
        }

        // Recomputes every layer with the temporary obstacles in place. This discards any pending
        // dirty_ state at the same time.
        updatePaths();

        bool walled = false;

        for (int i = 0; i < cellCount_; i++)
        {
            NavGridCell node = cells_[i];
            if (node.noWallObjs_.next_ != node.noWallObjs_)
            {
                for (int layer = 0; layer < layers_; layer++)
                {
                    NavGridCellPathInfo pathInfo = node.pathInfos_[layer];
                    if (pathInfo.g_ > NavGridCellPathInfo.MIN_WALLED_OFF_G_VALUE)
                    {
                        walled = true;
                        break;
                    }
                }
                if (walled) break;
            }
        }

        // The temporary obstacles are freed and the shared list is emptied for the next call.
        // Paths are not recomputed again here.
        for (int i = 0; i < TempObstacles.Count; i++) TempObstacles[i].free();
        TempObstacles.Clear();

        return walled;
    }

    /// <summary>
    /// For each layer, resets every cell's cost, then spreads costs outward from the goal using a
    /// first-in first-out queue. Cells whose cost drops are queued again, so a cell may be
    /// processed more than once until no cost improves. Continuing along the axis a cell was
    /// reached on costs its adjustedMoveWeight_, while turning to the other axis costs its
    /// adjustedDiagWeight_.
    /// </summary>
    public void updatePaths()
    {
        dirty_ = false;

        NavGridCell node;

        for (int layer = 0; layer < layers_; layer++)
        {
            // Points each cell's currPathInfo_ at this layer's info, so the rest of the loop works
            // on currPathInfo_ alone.
            setPathInfosToLayer(layer);

            openCellsEnd_ = openCells_;
            
            // start with the associated layers goal

            NavGridGoalObject goalObject = goals_[layer];
            // The goal cell itself is never queued. Its g_ of 0 only stops neighbours from
            // claiming it.
            NavGridCell cell = goalObject.cell_;

            cell.currPathInfo_.g_ = 0;
            cell.currPathInfo_.toGoal_ = cell;

            cell.adjustPathCellWeight(layer);

            // The goal's neighbours start at half the goal's weight. Example: an adjusted move
            // weight of 2 gives them g_ 1.
            float startMoveWeight = cell.adjustedMoveWeight_ * .5f;

            // When the goal cell has a teleport link, the seeding starts from the linked cell's
            // neighbours, and they point at the linked cell.
            if (cell.teleportLink_ != null)
            {
                cell = cell.teleportLink_;
            }

            if (cell.up_ != null)
            {
                cell.up_.currPathInfo_.g_ = startMoveWeight;
                cell.up_.currPathInfo_.horizontal_ = false;
                cell.up_.currPathInfo_.toGoal_ = cell;

                // Each seeded neighbour is appended at the tail. The queue was just reset to empty
                // by setting the tail to the head.
                openCellsEnd_.next_ = cell.up_;
                openCellsEnd_ = cell.up_;
            }

            if (cell.down_ != null)
            {
                cell.down_.currPathInfo_.g_ = startMoveWeight;
                cell.down_.currPathInfo_.horizontal_ = false;
                cell.down_.currPathInfo_.toGoal_ = cell;

                openCellsEnd_.next_ = cell.down_;
                openCellsEnd_ = cell.down_;
            }

            if (cell.left_ != null)
            {
                cell.left_.currPathInfo_.g_ = startMoveWeight;
                cell.left_.currPathInfo_.horizontal_ = true;
                cell.left_.currPathInfo_.toGoal_ = cell;

                openCellsEnd_.next_ = cell.left_;
                openCellsEnd_ = cell.left_;
            }

            if (cell.right_ != null)
            {
                cell.right_.currPathInfo_.g_ = startMoveWeight;
                cell.right_.currPathInfo_.horizontal_ = true;
                cell.right_.currPathInfo_.toGoal_ = cell;

                openCellsEnd_.next_ = cell.right_;
                openCellsEnd_ = cell.right_;
            }

            // Runs until the queue is empty. Each pass relaxes the neighbours of the head cell and
            // then unlinks it.
            while (openCells_.next_ != null)
            {
                node = openCells_.next_;

                node.adjustPathCellWeight(layer);

                float horizontalCost;
                float verticalCost;

                // Both costs are the cost of leaving this cell. Which one a neighbour gets depends
                // on whether it keeps or changes the axis this cell was reached on.
                if (node.teleportLink_ == null)
                {
                    horizontalCost = node.currPathInfo_.g_ + node.adjustedMoveWeight_;
                    verticalCost = node.currPathInfo_.g_ + node.adjustedDiagWeight_;
                }
                else
                {
                    // A cell with a link that is marked as a link start is dropped without
                    // relaxing any neighbour.
                    if (node.isTeleportLinkStart_)
                    {
                        openCells_.next_ = openCells_.next_.next_;
                        node.next_ = null;
                        continue;
                    }

                    node.teleportLink_.adjustPathCellWeight(layer);

                    // Through a link, both costs are the average of the two cells' adjusted move
                    // weights. Example: weights 2 and 4 add 3. Relaxation then continues from the
                    // linked cell.
                    verticalCost = node.currPathInfo_.g_ + (node.teleportLink_.adjustedMoveWeight_ + node.adjustedMoveWeight_) * .5f;
                    horizontalCost = node.currPathInfo_.g_ + (node.teleportLink_.adjustedMoveWeight_ + node.adjustedMoveWeight_) * .5f;

                    node = node.teleportLink_;
                }

                // Edge cells may lack a neighbour, so each side is tested for null. Interior cells
                // skip that test, which is safe only because the constructor marked the whole
                // perimeter.
                if (node.isEdge_)
                {
                    // Reached horizontally: up and down are turns, left and right continue.
                    if (node.currPathInfo_.horizontal_)
                    {
                        if (node.up_ != null)
                        {
                            if (node.up_.currPathInfo_.g_ > verticalCost)
                            {
                                node.up_.currPathInfo_.g_ = verticalCost;
                                node.up_.currPathInfo_.toGoal_ = node;
                                node.up_.currPathInfo_.horizontal_ = false;


                                // A neighbour already in the queue only has its cost lowered. It
                                // is processed later with the new value, so it is never queued
                                // twice.
                                if (node.up_.next_ == null && node.up_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = node.up_;
                                    openCellsEnd_ = node.up_;
                                }
                            }
                        }

                        if (node.down_ != null)
                        {
                            if (node.down_.currPathInfo_.g_ > verticalCost)
                            {
                                node.down_.currPathInfo_.g_ = verticalCost;
                                node.down_.currPathInfo_.toGoal_ = node;
                                node.down_.currPathInfo_.horizontal_ = false;


                                if (node.down_.next_ == null && node.down_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = node.down_;
                                    openCellsEnd_ = node.down_;
                                }
                            }
                        }

                        if (node.left_ != null)
                        {
                            if (node.left_.currPathInfo_.g_ > horizontalCost)
                            {
                                node.left_.currPathInfo_.g_ = horizontalCost;
                                node.left_.currPathInfo_.toGoal_ = node;
                                node.left_.currPathInfo_.horizontal_ = true;


                                if (node.left_.next_ == null && node.left_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = node.left_;
                                    openCellsEnd_ = node.left_;
                                }
                            }
                        }

                        if (node.right_ != null)
                        {
                            if (node.right_.currPathInfo_.g_ > horizontalCost)
                            {
                                node.right_.currPathInfo_.g_ = horizontalCost;
                                node.right_.currPathInfo_.toGoal_ = node;
                                node.right_.currPathInfo_.horizontal_ = true;


                                if (node.right_.next_ == null && node.right_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = node.right_;
                                    openCellsEnd_ = node.right_;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (node.up_ != null)
                        {
                            if (node.up_.currPathInfo_.g_ > horizontalCost)
                            {
                                node.up_.currPathInfo_.g_ = horizontalCost;
                                node.up_.currPathInfo_.toGoal_ = node;
                                node.up_.currPathInfo_.horizontal_ = false;


                                if (node.up_.next_ == null && node.up_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = node.up_;
                                    openCellsEnd_ = node.up_;
                                }
                            }
                        }

                        if (node.down_ != null)
                        {
                            if (node.down_.currPathInfo_.g_ > horizontalCost)
                            {
                                node.down_.currPathInfo_.g_ = horizontalCost;
                                node.down_.currPathInfo_.toGoal_ = node;
                                node.down_.currPathInfo_.horizontal_ = false;


                                if (node.down_.next_ == null && node.down_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = node.down_;
                                    openCellsEnd_ = node.down_;
                                }
                            }
                        }

                        if (node.left_ != null)
                        {
                            if (node.left_.currPathInfo_.g_ > verticalCost)
                            {
                                node.left_.currPathInfo_.g_ = verticalCost;
                                node.left_.currPathInfo_.toGoal_ = node;
                                node.left_.currPathInfo_.horizontal_ = true;


                                if (node.left_.next_ == null && node.left_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = node.left_;
                                    openCellsEnd_ = node.left_;
                                }
                            }
                        }

                        if (node.right_ != null)
                        {
                            if (node.right_.currPathInfo_.g_ > verticalCost)
                            {
                                node.right_.currPathInfo_.g_ = verticalCost;
                                node.right_.currPathInfo_.toGoal_ = node;
                                node.right_.currPathInfo_.horizontal_ = true;


                                if (node.right_.next_ == null && node.right_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = node.right_;
                                    openCellsEnd_ = node.right_;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Interior cells have all four neighbours, so no null checks are needed.
                    if (node.currPathInfo_.horizontal_)
                    {
                        if (node.up_.currPathInfo_.g_ > verticalCost)
                        {
                            node.up_.currPathInfo_.g_ = verticalCost;
                            node.up_.currPathInfo_.toGoal_ = node;
                            node.up_.currPathInfo_.horizontal_ = false;


                            if (node.up_.next_ == null && node.up_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = node.up_;
                                openCellsEnd_ = node.up_;
                            }
                        }

                        if (node.down_.currPathInfo_.g_ > verticalCost)
                        {
                            node.down_.currPathInfo_.g_ = verticalCost;
                            node.down_.currPathInfo_.toGoal_ = node;
                            node.down_.currPathInfo_.horizontal_ = false;


                            if (node.down_.next_ == null && node.down_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = node.down_;
                                openCellsEnd_ = node.down_;
                            }
                        }

                        if (node.left_.currPathInfo_.g_ > horizontalCost)
                        {
                            node.left_.currPathInfo_.g_ = horizontalCost;
                            node.left_.currPathInfo_.toGoal_ = node;
                            node.left_.currPathInfo_.horizontal_ = true;

                            if (node.left_.next_ == null && node.left_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = node.left_;
                                openCellsEnd_ = node.left_;
                            }
                        }

                        if (node.right_.currPathInfo_.g_ > horizontalCost)
                        {
                            node.right_.currPathInfo_.g_ = horizontalCost;
                            node.right_.currPathInfo_.toGoal_ = node;
                            node.right_.currPathInfo_.horizontal_ = true;

                            if (node.right_.next_ == null && node.right_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = node.right_;
                                openCellsEnd_ = node.right_;
                            }
                        }
                    }
                    else
                    {
                        if (node.up_.currPathInfo_.g_ > horizontalCost)
                        {
                            node.up_.currPathInfo_.g_ = horizontalCost;
                            node.up_.currPathInfo_.toGoal_ = node;
                            node.up_.currPathInfo_.horizontal_ = false;


                            if (node.up_.next_ == null && node.up_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = node.up_;
                                openCellsEnd_ = node.up_;
                            }
                        }

                        if (node.down_.currPathInfo_.g_ > horizontalCost)
                        {
                            node.down_.currPathInfo_.g_ = horizontalCost;
                            node.down_.currPathInfo_.toGoal_ = node;
                            node.down_.currPathInfo_.horizontal_ = false;


                            if (node.down_.next_ == null && node.down_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = node.down_;
                                openCellsEnd_ = node.down_;
                            }
                        }

                        if (node.left_.currPathInfo_.g_ > verticalCost)
                        {
                            node.left_.currPathInfo_.g_ = verticalCost;
                            node.left_.currPathInfo_.toGoal_ = node;
                            node.left_.currPathInfo_.horizontal_ = true;


                            if (node.left_.next_ == null && node.left_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = node.left_;
                                openCellsEnd_ = node.left_;
                            }
                        }

                        if (node.right_.currPathInfo_.g_ > verticalCost)
                        {
                            node.right_.currPathInfo_.g_ = verticalCost;
                            node.right_.currPathInfo_.toGoal_ = node;
                            node.right_.currPathInfo_.horizontal_ = true;


                            if (node.right_.next_ == null && node.right_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = node.right_;
                                openCellsEnd_ = node.right_;
                            }
                        } 
                    }
                }

                // Unlinks the head only after relaxation, so cells appended during this pass land
                // behind it.
                openCells_.next_ = openCells_.next_.next_;

                // In the teleport case node is now the linked cell. Its own next_ is left alone
                // and the next_ of its teleportLink_ is cleared instead.
                if (node.teleportLink_ == null)
                {
                    node.next_ = null;
                }
                else
                {
                    node.teleportLink_.next_ = null;
                }
            }
        }
    }

    /// <summary>
    /// Visits every cell row by row through right_ and then down_ from the row's first cell. Costs
    /// are reset, but toGoal_ keeps its old value until a relaxation overwrites it.
    /// </summary>
    private void setPathInfosToLayer(int layer)
    {
        NavGridCell node = cells_[0];
        while (node != null)
        {
            NavGridCell lastNode = node;
            while (node != null)
            {
                node.currPathInfo_ = node.pathInfos_[layer];
                node.currPathInfo_.g_ = DEFAULT_G;
                node = node.right_;
            }
            node = lastNode.down_;
        }
    }

    /// <summary>
    /// Scratch point for the diagonal walk. It is static and so shared by all grids.
    /// </summary>
    private static Vector2 lastIntersection = new Vector2();
    /// <summary>
    /// Reports whether the segment from start to end passes through an obstacle cell, stepping from
    /// the start cell to the end cell one neighbour at a time. Both points must be inside the grid;
    /// otherwise a null cell is reached.
    /// </summary>
    public bool hitObstacle(Vector2 start, Vector2 end)
    {
        float diffX = end.x - start.x;
        float diffY = end.y - start.y;

        NavGridCell cell = getCell(start);

        if (cell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
        {
            return true;
        }

        // The start cell is already known not to be an obstacle here, so a zero-length segment
        // yields false.
        if (diffX == 0 && diffY == 0)
        {
            return cell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT;
        }

        NavGridCell stop = getCell(end);
        // Here start and end are in the same cell, and that cell is not an obstacle.
        if (cell == stop) return false;

        // Axis-aligned segments step along a single neighbour direction. Negative y moves up
        // because rows grow with y.
        if (diffX == 0)
        {
            if (diffY < 0)
            {
                do
                {
                    cell = cell.up_;
                    if (cell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                    {
                        return true;
                    }
                } while (cell != stop);
            }
            else
            {
                do
                {
                    cell = cell.down_;
                    if (cell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                    {
                        return true;
                    }
                } while (cell != stop);
            }
        }
        else if (diffY == 0)
        {
            if (diffX < 0)
            {
                do
                {
                    cell = cell.left_;
                    if (cell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                    {
                        return true;
                    }
                } while (cell != stop);
            }
            else
            {
                do
                {
                    cell = cell.right_;
                    if (cell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                    {
                        return true;
                    }
                } while (cell != stop);
            }
        }
        else
        {
            // Diagonal segments track where the segment last crossed a cell border and the next
            // vertical and horizontal border in the direction of travel.
            lastIntersection.x = start.x;
            lastIntersection.y = start.y;

            float cellEdgeX;
            float cellEdgeY;

            float yOverX;
            float xOverY;

            if (diffX < 0)
            {
                if (diffY < 0)
                {
                    cellEdgeX = cell.pos_.x - halfSize_;
                    cellEdgeY = cell.pos_.y - halfSize_;

                    do
                    {
                        // Both values are the fraction of the whole segment from the last crossing
                        // to the next x border and the next y border. The smaller fraction is
                        // crossed first. Example: cellSize 1, start (0.2, 0.4), end (2.2, 1.4),
                        // borders x 1 and y 1 give 0.4 and 0.6, so the step goes right and the
                        // crossing becomes (1, 0.8).
                        yOverX = (cellEdgeX - lastIntersection.x) / diffX;
                        xOverY = (cellEdgeY - lastIntersection.y) / diffY;

                        // On a tie, an exact corner, the step goes along y.
                        if (yOverX < xOverY)
                        {
                            cell = cell.left_;
                            lastIntersection.x = cellEdgeX;
                            lastIntersection.y += yOverX * diffY;
                            cellEdgeX -= cellSize_;
                        }
                        else
                        {
                            cell = cell.up_;
                            lastIntersection.x += xOverY * diffX;
                            lastIntersection.y = cellEdgeY;
                            cellEdgeY -= cellSize_;
                        }

                        // Every cell entered is tested. The walk stops at the first obstacle or on
                        // reaching the end cell.
                        if (cell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                        {
                            return true;
                        }
                    } while (cell != stop);
                }
                else
                {
                    cellEdgeX = cell.pos_.x - halfSize_;
                    cellEdgeY = cell.pos_.y + halfSize_;

                    do
                    {
                        yOverX = (cellEdgeX - lastIntersection.x) / diffX;
                        xOverY = (cellEdgeY - lastIntersection.y) / diffY;

                        if (yOverX < xOverY)
                        {
                            cell = cell.left_;
                            lastIntersection.x = cellEdgeX;
                            lastIntersection.y += yOverX * diffY;
                            cellEdgeX -= cellSize_;
                        }
                        else
                        {
                            cell = cell.down_;
                            lastIntersection.x += xOverY * diffX;
                            lastIntersection.y = cellEdgeY;
                            cellEdgeY += cellSize_;
                        }

                        if (cell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                        {
                            return true;
                            
                        }
                    } while (cell != stop);
                }
            }
            else
            {
                if (diffY < 0)
                {
                    cellEdgeX = cell.pos_.x + halfSize_;
                    cellEdgeY = cell.pos_.y - halfSize_;

                    do
                    {
                        yOverX = (cellEdgeX - lastIntersection.x) / diffX;
                        xOverY = (cellEdgeY - lastIntersection.y) / diffY;

                        if (yOverX < xOverY)
                        {
                            cell = cell.right_;
                            lastIntersection.x = cellEdgeX;
                            lastIntersection.y += yOverX * diffY;
                            cellEdgeX += cellSize_;
                        }
                        else
                        {
                            cell = cell.up_;
                            lastIntersection.x += xOverY * diffX;
                            lastIntersection.y = cellEdgeY;
                            cellEdgeY -= cellSize_;
                        }

                        if (cell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                        {
                            return true;
                        }
                    } while (cell != stop);
                }
                else
                {
                    cellEdgeX = cell.pos_.x + halfSize_;
                    cellEdgeY = cell.pos_.y + halfSize_;

                    do
                    {
                        yOverX = (cellEdgeX - lastIntersection.x) / diffX;
                        xOverY = (cellEdgeY - lastIntersection.y) / diffY;

                        if (yOverX < xOverY)
                        {
                            cell = cell.right_;
                            lastIntersection.x = cellEdgeX;
                            lastIntersection.y += yOverX * diffY;
                            cellEdgeX += cellSize_;
                        }
                        else
                        {
                            cell = cell.down_;
                            lastIntersection.x += xOverY * diffX;
                            lastIntersection.y = cellEdgeY;
                            cellEdgeY += cellSize_;
                        }

                        if (cell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                        {
                            return true;
                        }
                    } while (cell != stop);
                }
            }
        }

        // No cell on the way, including the end cell, reached the obstacle weight.
        return false;
    }
}
}
