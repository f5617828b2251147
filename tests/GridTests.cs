/*
 * Checks CellManager and Cell on a 40 by 40 grid built anew for each test: neighbour lookup and
 * clipped areas, the choice of a trail's base direction, region capture through
 * ScanForExitFromCell, and release with its borders. Every test calls FreshGrid first, which
 * launches the scene, builds the grid and empties each player's ownedCells list. Land marks cells
 * as captured and adds them to the player's list. Trail only sets playerId, so a trail cell is one
 * whose playerId is set without being captured.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules of CellManager and Cell, on a fresh grid of the started scene.</summary>
public class GridTests
{
    /// <summary>
    /// Shared by the helpers and set only by FreshGrid, so no helper may run before FreshGrid.
    /// </summary>
    static CellManager grid;

    static void FreshGrid()
    {
        // Launching with Game.Seen starts the game scene rather than the tutorial, and the frame
        // lets it start up before CellManager.instance is read.
        Game.Launch(Game.Seen);
        Engine.Frame();
        grid = CellManager.instance;
        // A size of 20 gives 40 cells per side, as the first test asserts, so ids run from 0 to
        // 1599.
        grid.CreateGrid(20);
        foreach (Player p in GameManager.instance.GetPlayers())
        {
            p.ownedCells.Clear();
        }
    }

    static Cell At(int x, int y)
    {
        // Ids are row-major, so (5, 6) is 6 * 40 + 5 = 245.
        return grid.GetCell(y * grid.vCells + x);
    }

    static void Land(Player p, params (int x, int y)[] cells)
    {
        foreach (var (x, y) in cells)
        {
            At(x, y).Capture(p.playerId, p.color);
            p.ownedCells.Add(At(x, y));
        }
    }

    static void Trail(Player p, params (int x, int y)[] cells)
    {
        foreach (var (x, y) in cells)
        {
            At(x, y).playerId = p.playerId;
        }
    }

    [Fact]
    public void NeighboursStopAtTheEdgesAndAreasAreClipped()
    {
        FreshGrid();
        Assert.Equal(40, grid.hCells);
        // TO_TOP raises y by one and TO_RIGHT raises x by one.
        Assert.Same(At(5, 6), grid.GetNextCell(Cell.TO_TOP, At(5, 5).id));
        Assert.Same(At(6, 5), grid.GetNextCell(Cell.TO_RIGHT, At(5, 5).id));
        // A step off any edge gives null rather than wrapping, and so does an unknown direction
        // such as -1.
        Assert.Null(grid.GetNextCell(Cell.TO_LEFT, At(0, 5).id));
        Assert.Null(grid.GetNextCell(Cell.TO_RIGHT, At(39, 5).id));
        Assert.Null(grid.GetNextCell(Cell.TO_TOP, At(5, 39).id));
        Assert.Null(grid.GetNextCell(Cell.TO_DOWN, At(5, 0).id));
        Assert.Null(grid.GetNextCell(-1, At(5, 5).id));
        // 1600 is one past the last id.
        Assert.Null(grid.GetCell(1600));

        // Radius 1 around corner id 0 keeps only the 2 by 2 part that lies inside the grid.
        Assert.Equal(new[] { 0, 1, 40, 41 }, grid.GetCellsInArea(0, 1).OrderBy(i => i));
        // Radius 2 in open ground is a full 5 by 5 square of 25. At (39, 20) it is clipped to x 37
        // to 39 by y 18 to 22, which is 3 * 5 = 15.
        Assert.Equal(25, grid.GetCellsInArea(At(5, 5).id, 2).Count);
        Assert.Equal(15, grid.GetCellsInArea(At(39, 20).id, 2).Count);
    }

    [Fact]
    public void BaseDirIsTheFirstSideThatIsNeitherLandNorTrail()
    {
        FreshGrid();
        Player a = GameManager.instance.GetPlayers()[0];
        Trail trail = new GameObject("t").AddComponent<Trail>();
        trail.currentCellId = At(10, 10).id;
        trail.relativeRight = Cell.TO_RIGHT;
        trail.relativeLeft = Cell.TO_LEFT;
        // The relative right side is tried before the left. A free right wins, land on the right
        // moves the answer to the left, and a's own trail on the left as well leaves no side,
        // giving -1.
        Assert.Equal(Cell.TO_RIGHT, grid.GetBaseDir(trail, a.playerId));
        Land(a, (11, 10));
        Assert.Equal(Cell.TO_LEFT, grid.GetBaseDir(trail, a.playerId));
        Trail(a, (9, 10));
        Assert.Equal(-1, grid.GetBaseDir(trail, a.playerId));
    }

    [Fact]
    public void AClosedRegionIsCapturedWithTheOtherPlayersCellsInIt()
    {
        FreshGrid();
        Player a = GameManager.instance.GetPlayers()[0];
        Player b = GameManager.instance.GetPlayers()[1];
        Land(a, (10, 10), (10, 11), (10, 12), (10, 13), (10, 14));
        // (12, 12) is listed twice, so the later DoesNotContain shows that capture removes every
        // copy.
        Land(b, (12, 12), (12, 12), (20, 20));
        // The trail runs from the top of a's land column round to its bottom, closing the region x
        // 11 to 12, y 11 to 13 against column x = 10.
        var u = new[] { (11, 14), (12, 14), (13, 14), (13, 13), (13, 12), (13, 11), (13, 10), (12, 10), (11, 10) };
        Trail(a, u);
        // b's trail lies inside the region, next to b's land at (12, 12).
        Trail(b, (11, 12));
        At(12, 12).PushCell();

        // The first trail cell's free side is searched first; -1 (no free side) still finds it.
        Assert.True(grid.ScanForExitFromCell(At(11, 14), a.playerId, a.color, -1));

        for (int x = 11; x <= 12; x++)
        {
            for (int y = 11; y <= 13; y++)
            {
                Assert.Equal(a.playerId, At(x, y).owner);
            }
        }
        Assert.All(u, c => Assert.True(At(c.Item1, c.Item2).captured && At(c.Item1, c.Item2).owner == a.playerId));
        // 5 land cells, 9 trail cells and the 6 enclosed cells make 20.
        Assert.Equal(5 + 9 + 6, a.ownedCells.Count);
        Assert.Equal(a.ownedCells.Count, a.score);
        Assert.DoesNotContain(At(12, 12), b.ownedCells);
        Assert.Equal(1, b.score);
        // (14, 12) lies just outside the right wall, so capture stops at the trail.
        Assert.False(At(14, 12).captured);
        Assert.Equal(a.color, At(12, 12).prefabInstance.GetComponent<SpriteRenderer>().color);
        Assert.Equal(12f, At(12, 12).prefabInstance.transform.position.y);
        // Capture takes ownership of (11, 12) but keeps b's trail id on it, while b's captured
        // land at (12, 12) takes a's id.
        Assert.Equal(b.playerId, At(11, 12).playerId);
        Assert.Equal(a.playerId, At(12, 12).playerId);
    }

    [Fact]
    public void ARegionOpenToTheEdgeIsNotCaptured()
    {
        FreshGrid();
        Player a = GameManager.instance.GetPlayers()[0];
        Land(a, (10, 10), (10, 11), (10, 12));
        // The trail closes through (10, 13), enclosing (11, 11) and (11, 12).
        Trail(a, (11, 10), (12, 10), (12, 11), (12, 12), (12, 13), (11, 13), (10, 13));

        // TO_TOP from (11, 10) points at (11, 11), inside the loop.
        Assert.True(grid.ScanForExitFromCell(At(11, 10), a.playerId, a.color, Cell.TO_TOP));

        Assert.Equal(a.playerId, At(11, 11).owner);
        Assert.Equal(a.playerId, At(11, 12).owner);
        // 3 land + 7 trail + 2 enclosed = 12. The grid-wide count of 12 below shows that the outer
        // region, which reaches the edges, takes nothing.
        Assert.Equal(3 + 7 + 2, a.ownedCells.Count);
        Assert.False(At(13, 11).captured);
        Assert.False(At(9, 11).captured);
        Assert.Equal(12, grid.cellsList.Count(c => c.captured));
    }

    [Fact]
    public void ReleasedLandIsFreeAndKeepsAnotherPlayersTrailAndBordersFollowTheLand()
    {
        FreshGrid();
        Player a = GameManager.instance.GetPlayers()[0];
        Player b = GameManager.instance.GetPlayers()[1];
        Land(a, (10, 10), (10, 11));
        foreach (Cell c in a.ownedCells)
        {
            c.AssignBottomborder();
            c.AssignCorner();
        }
        // (10, 10) has no owned cell below it and shows its shadow. (10, 11) sits on owned land,
        // so it shows its texture with no shadow.
        Assert.True(At(10, 10).prefabInstance.GetComponent<Tile>().shadow.activeSelf);
        Assert.False(At(10, 11).prefabInstance.GetComponent<Tile>().shadow.activeSelf);
        Assert.True(At(10, 11).prefabInstance.GetComponent<Tile>().texture.activeSelf);

        // b's trail is laid over a's land before the release.
        Trail(b, (10, 11));
        At(10, 10).Release();
        At(10, 11).Release();
        Assert.False(At(10, 10).captured);
        Assert.Equal(0, At(10, 10).playerId);
        Assert.Equal(0, At(10, 10).prefabInstance.GetComponent<Tile>().owner);
        // Release clears the capture and a's id, but b's trail id on (10, 11) survives.
        Assert.Equal(b.playerId, At(10, 11).playerId);
        Assert.False(At(10, 10).prefabInstance.GetComponent<Tile>().shadow.activeSelf);
    }
}
