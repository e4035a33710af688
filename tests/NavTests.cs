/*
 * Exercises the navigation grid on small grids whose cell centres can be worked out by hand. It
 * covers position-to-cell mapping and clamping, goal layers and path costs, routes around walls,
 * straight paths, line of sight, weighted and blocking areas, teleport links and the checks that
 * keep cells reachable. Helpers build fresh grids for each test. Points renders a path as text so
 * a whole route can be compared in one assert.
 */
using System.Collections.Generic;
using System.Linq;
using Nav;
using UnityEngine;
using Xunit;
using static CollisionTests;

[Collection("Engine")]
public class NavTests {
	static Vector2 V(float x, float y) => new Vector2(x, y);

	/// <summary>
	/// Points prints each point with invariant culture and at most one decimal, and marks
	/// PORTAL_OPEN points with P.
	/// </summary>
	static string Points(NavGridPath path) =>
		string.Join(" ", path.getPathPoints().Select(p => System.FormattableString.Invariant($"{p.getPosition().x:0.#},{p.getPosition().y:0.#}{(p.getType() == NavPathPointType.PORTAL_OPEN ? "P" : "")}")));

	/// <summary>
	/// Listener records goal notifications in the order the grid sends them.
	/// </summary>
	class Listener : INavGridGoalListener {
		internal List<string> calls_ = new List<string>();
		public void onGoalAdded(int goalLayer) { calls_.Add("added " + goalLayer); }
		public void onGoalRemoved(int goalLayer) { calls_.Add("removed " + goalLayer); }
	}

	// 3x3 grid, cells at x,y in {-1,0,1}; a wall on (-1,0) and (0,0), the goal at (-1,-1)
	static NavGrid WallGrid(Listener listener) {
		var grid = new NavGrid(1, 3, 3);
		NavGridCellObjectArea.CreateObstacle(grid, V(-1, 0));
		NavGridCellObjectArea.CreateObstacle(grid, V(0, 0));
		grid.addGoalListener(listener);
		grid.createGoalObject(V(-1, -1), false);
		return grid;
	}

	[Fact]
	public void GridMapsPositionsAreasAndShapesToCells() {
		var grid = new NavGrid(1, 3, 3);
		// (.2,.9) falls in the cell centred at (0,1), and index (2,2) is the top-right cell. The
		// edge x = 1.5 already counts as out of bounds.
		Near(V(0, 1), grid.getCell(V(.2f, .9f)).getPosition());
		Near(V(1, 1), grid.getCell(2, 2).getPosition());
		Assert.Null(grid.getCell(V(1.5f, 0)));
		Assert.False(grid.isInBounds(V(1.5f, 0)));
		var cells = new List<NavGridCell>();
		// An area that runs past the grid returns false but still collects the cells that are in
		// bounds: 4 at the corner, against 9 at the centre.
		Assert.True(grid.getCellsInArea(V(0, 0), NavGridCellObjectAreaType.THREE_BY_THREE, ref cells));
		Assert.Equal(9, cells.Count);
		cells.Clear();
		Assert.False(grid.getCellsInArea(V(-1, -1), NavGridCellObjectAreaType.THREE_BY_THREE, ref cells));
		Assert.Equal(4, cells.Count);
		Assert.Equal(5, grid.getCellsInShape(S("c 0 0 .6")).Count);
		// Goals clamp into the nearest cell: (-5,-5) goes to (-1,-1). move is relative, so (1,0) +
		// (0,5) clamps to (1,1).
		var goal = grid.createGoalObject(V(-5, -5), true);
		Near(V(-1, -1), goal.getPosition());
		goal.moveTo(V(5, 0));
		Near(V(1, 0), goal.getPosition());
		goal.move(V(0, 5));
		Near(V(1, 1), goal.getPosition());
		Near(V(1, 1), grid.createGoalObject(V(5, 5), true).getPosition());
	}

	[Theory]
	[InlineData("t 9.5 -.5 12.5 -.5 11 .5", "9,0 11,0 13,0")]
	[InlineData("r 8.5 2 13.5 2", "9,2 11,2 13,2")]
	public void TrianglesAndRaysCoverTheirCellsAwayFromTheOrigin(string shape, string cells) {
		// Cell size 2 with three rows and four columns centred on (10,0) puts cell centres at x 7,
		// 9, 11, 13 and y -2, 0, 2.
		var grid = new NavGrid(2, 3, 4, V(10, 0));
		Assert.Equal(cells, string.Join(" ", grid.getCellsInShape(S(shape)).Select(c => $"{c.getPosition().x},{c.getPosition().y}")));
	}

	[Fact]
	public void GoalsAndPathsClampIntoAGridAwayFromTheOrigin() {
		// Both the goal and the path start clamp from (200,200) to the corner cell centred at
		// (101,101).
		var grid = new NavGrid(1, 3, 3, V(100, 100));
		Near(V(101, 101), grid.createGoalObject(V(200, 200), false).getPosition());
		Assert.Same(grid.getCell(V(101, 101)), grid.getCell(grid.createPath(V(200, 200), 0, true, 0).getPosition()));
	}

	[Fact]
	public void PathGoesAroundTheWallToTheGoal() {
		var listener = new Listener();
		var grid = WallGrid(listener);
		Assert.Equal(new[] { "added 0" }, listener.calls_);
		Assert.Equal(4.914214f, grid.getCell(V(-1, 1)).getPathInfo(0).getG(), 4);
		Assert.Equal(5.414214f, grid.getDistanceFromGoal(V(-1, 1)), 4);

		var path = grid.createPath(V(-1, 1), 0, true, 0);
		// The route cuts corners through edge midpoints, such as (1,0.5) between (1,1) and (1,0),
		// and the goal closes the list twice.
		Assert.Equal("-1,1 -0.5,1 0.5,1 1,0.5 1,-0.5 0.5,-1 -1,-1 -1,-1", Points(path));
		// Orientation is in degrees from +x: the first step heads +x (0), and from (1,1) the path
		// heads down (270).
		Assert.Equal(0, path.getOrientation(), 3);
		bool teleported = false;
		// move returns false until the goal is reached. One unit along the points goes from (-1,1)
		// to (0,1). Reaching goal 0 moves the current goal on to 1.
		Assert.False(path.move(1, ref teleported));
		Near(V(0, 1), path.getPosition());
		Assert.True(path.move(10, ref teleported));
		Near(V(-1, -1), path.getPosition());
		Assert.False(teleported);
		Assert.Equal(1, path.getCurrentGoal());
		Assert.Equal(270, grid.createPath(V(1, 1), 0, true, 0).getOrientation(), 3);
	}

	[Fact]
	public void StraightPathIgnoresObstacles() {
		var grid = WallGrid(new Listener());
		// The straight path heads down through the wall at (-1,0).
		var path = grid.createPathIgnoreCollisions(V(-1, 1), 0);
		Assert.Equal(270, path.getOrientation(), 3);
		bool teleported = false;
		Assert.False(path.move(1, ref teleported));
		Near(V(-1, 0), path.getPosition());
		Assert.True(path.move(5, ref teleported));
		Near(V(-1, -1), path.getPosition());
		// A path that starts on its goal reports arrival on its first move.
		Assert.True(grid.createPathIgnoreCollisions(V(-1, -1), 0).move(1, ref teleported));
	}

	[Fact]
	public void StraightPathTurnsToAGoalInsertedBeforeItsOwn() {
		var grid = new NavGrid(1, 3, 3);
		grid.createGoalObject(V(-1, -1), true);
		grid.createGoalObject(V(1, -1), false);
		grid.createGoalObject(V(1, 1), false);
		var path = grid.createPathIgnoreCollisions(V(0, 0), 2);
		Assert.Equal(315, path.getOrientation(), 3);
		grid.createGoalObject(V(-1, 1), false);
		Assert.Equal(1, path.getCurrentGoal());
		Assert.Equal(135, path.getOrientation(), 3);
	}

	[Fact]
	public void StraightPathTurnsToAGoalInsertedAtItsOwnLayer() {
		var grid = new NavGrid(1, 3, 3);
		grid.createGoalObject(V(1, -1), false);
		// The path is made before the goal at (-1,-1) exists.
		var path = grid.createPathIgnoreCollisions(V(-1, 1), 0);
		grid.createGoalObject(V(-1, -1), false);
		Assert.Equal(270, path.getOrientation(), 3);
		bool teleported = false;
		// The new goal becomes a stop on the way: 2 units down reach (-1,-1), then 1 more toward
		// (1,-1) ends at (0,-1), so the final goal is still ahead.
		Assert.False(path.move(3, ref teleported));
		Near(V(0, -1), path.getPosition());
	}

	[Theory]
	[InlineData(-1, 1, -1, -1, true)]
	[InlineData(1, 1, 1, -1, false)]
	[InlineData(-1, 1, 1, -1, true)]
	[InlineData(1, 1, 1.2f, -1, false)]
	[InlineData(1, 1, 1, 1, false)]
	[InlineData(0, 0, 0, 0, true)]
	[InlineData(1.1f, 1.1f, 1.3f, 1.4f, false)]
	public void LineOfSightStopsAtObstacles(float x1, float y1, float x2, float y2, bool hit) {
		// A segment starting inside a wall cell hits, even with zero length. Segments wholly in
		// open cells or outside the grid do not.
		Assert.Equal(hit, WallGrid(new Listener()).hitObstacle(V(x1, y1), V(x2, y2)));
	}

	// a 1x4 corridor, cells at x = -1.5, -0.5, 0.5, 1.5, with the goal at its right end
	static NavGrid Corridor(out NavGridGoalObject goal) {
		var grid = new NavGrid(1, 1, 4);
		goal = grid.createGoalObject(V(1.5f, 0), false);
		return grid;
	}

	[Fact]
	public void WeightedAndBlockedCellsChangeTheCost() {
		var grid = Corridor(out var goal);
		Assert.Equal(3f, grid.getDistanceFromGoal(V(-1.5f, 0)), 4);
		// Crossing the weighted cell adds 3.5 in both places it is tried: 3 becomes 6.5, and from
		// (-.5,0) 2 becomes 5.5.
		var area = new NavGridCellObjectArea(grid, V(-.5f, 0), NavGridCellObjectAreaType.ONE_BY_ONE, 2, 1.5f);
		Assert.Equal(6.5f, grid.getDistanceFromGoal(V(-1.5f, 0)), 4);
		area.disable();
		Assert.Equal(3f, grid.getDistanceFromGoal(V(-1.5f, 0)), 4);
		area.enable();
		area.moveTo(V(.5f, 0));
		Assert.Equal(5.5f, grid.getDistanceFromGoal(V(-.5f, 0)), 4);
		area.free();
		Assert.Equal(3f, grid.getDistanceFromGoal(V(-1.5f, 0)), 4);

		// With true the adjustment adds 3 (3 becomes 6). With false, at 448, the cost stays at 3.
		var adjust = new NavGridCellPathAdjustmentArea(grid, V(-.5f, 0), NavGridCellObjectAreaType.ONE_BY_ONE, 3, 1, true, goal);
		Assert.Equal(6f, grid.getDistanceFromGoal(V(-1.5f, 0)), 4);
		adjust.free();
		new NavGridCellPathAdjustmentArea(grid, V(-.5f, 0), NavGridCellObjectAreaType.ONE_BY_ONE, 3, 1, false, goal);
		Assert.Equal(3f, grid.getDistanceFromGoal(V(-1.5f, 0)), 4);

		var wall = NavGridCellObjectShape.CreateObstacle(grid, S("b -.5 0 .4 .4"));
		Assert.True(grid.getCell(V(-.5f, 0)).isObstacle());
		// The wall cell cuts the left end of the corridor off from the goal.
		Assert.True(grid.isWalledPos(V(-1.5f, 0)));
		wall.free();
		Assert.False(grid.isWalledPos(V(-1.5f, 0)));
	}

	[Fact]
	public void TeleportLinkCarriesThePathPastAWall() {
		var grid = new NavGrid(1, 1, 5);
		grid.createGoalObject(V(2, 0), false);
		NavGridCellObjectArea.CreateObstacle(grid, V(0, 0));
		var link = new NavGridTeleportLink(grid, V(-1, 0), V(1, 0));
		Assert.Equal(2, grid.getLinkCells().Count);
		var path = grid.createPath(V(-2, 0), 0, true, 0);
		// Both ends of the link are marked P, and the step from (-1,0) to (1,0) skips the wall.
		Assert.Equal("-2,0 -1.5,0 -1,0P 1,0P 1.5,0 2,0 2,0", Points(path));
		bool teleported = false;
		Assert.True(path.move(10, ref teleported));
		Assert.True(teleported);
		Near(V(2, 0), path.getPosition());
		link.free();
		Assert.Empty(grid.getLinkCells());
	}

	[Fact]
	public void WallingChecksKeepNoWallCellsReachable() {
		var grid = Corridor(out _);
		var path = grid.createPath(V(-1.5f, 0), 0, false, 0);
		Assert.False(grid.isWalled());
		Assert.False(grid.getCell(V(-1.5f, 0)).canWall());
		// wallsOff only reports: it returns true for the path's own cell and for the cell between
		// it and the goal, and leaves that cell open.
		Assert.True(grid.wallsOff(new List<NavGridCell> { grid.getCell(V(-1.5f, 0)) }));
		Assert.True(grid.wallsOff(new List<NavGridCell> { grid.getCell(V(-.5f, 0)) }));
		Assert.False(grid.getCell(V(-.5f, 0)).isObstacle());
		Assert.False(grid.isWalledPos(V(-1.5f, 0)));
		path.free();
		Assert.True(grid.getCell(V(-1.5f, 0)).canWall());
		// (-5,0) clamps to the path's old cell, so that cell again cannot be walled until
		// setPosition moves the path to (1.5,0).
		path = grid.createPath(V(-5, 0), 0, false, 0);
		Assert.False(grid.getCell(V(-1.5f, 0)).canWall());
		path.setPosition(V(5, 0));
		Assert.True(grid.getCell(V(-1.5f, 0)).canWall());
		Assert.False(grid.getCell(V(1.5f, 0)).canWall());

		grid = new NavGrid(1, 3, 3);
		grid.createGoalObject(V(-1, -1), false);
		grid.createNoWallObject(V(1, 1));
		Assert.False(grid.wallsOff(new List<NavGridCell> { grid.getCell(V(0, 0)) }));
	}
}
