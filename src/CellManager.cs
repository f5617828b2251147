using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The square grid of cells. Ids run row by row with vCells to a row, so a cell's id is
/// y * vCells + x and its world position is (x, y).
/// </summary>
public class CellManager : MonoBehaviour
{
    public static CellManager instance;

    public GameObject tilePrefab;

    public int hCells;
    public int vCells;
    public List<Cell> cellsList = new List<Cell>();

    public int nbJoueur = 0;
    public GameObject mainPlayer;

    void Awake()
    {
        instance = this;
    }

    public static CellManager GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Two cells a side for each bot, so 20 bots play on 40 x 40 cells.
    /// </summary>
    public void CreateGrid(int nbBot)
    {
        hCells = 2 * nbBot;
        vCells = 2 * nbBot;
        cellsList = new List<Cell>();

        for (int y = 0; y < hCells; y++)
        {
            for (int x = 0; x < vCells; x++)
            {
                Cell cell = new Cell();
                cell.id = y * vCells + x;
                cell.x = x;
                cell.y = y;
                cell.position = new Vector3(x, y, 0);
                cell.prefabInstance = Instantiate(tilePrefab, new Vector3(x, y, 0), Quaternion.identity, transform);
                cell.prefabInstance.GetComponent<Tile>().id = cell.id;
                cellsList.Add(cell);
            }
        }
    }

    public Cell GetCell(int id)
    {
        if (id < 0 || id >= cellsList.Count)
        {
            return null;
        }
        return cellsList[id];
    }

    /// <summary>
    /// The neighbour in that direction, TOP being y + 1; null past the grid's edge or for any
    /// other direction.
    /// </summary>
    public Cell GetNextCell(int dir, int id)
    {
        CellCoord coord = ConvertIDToCellCoord(id);
        if (dir == Cell.TO_TOP) coord.y++;
        else if (dir == Cell.TO_RIGHT) coord.x++;
        else if (dir == Cell.TO_DOWN) coord.y--;
        else if (dir == Cell.TO_LEFT) coord.x--;
        else return null;

        if (GetCell(id) == null || coord.x < 0 || coord.x >= vCells || coord.y < 0 || coord.y >= hCells)
        {
            return null;
        }
        return cellsList[coord.y * vCells + coord.x];
    }

    public CellCoord ConvertIDToCellCoord(int id)
    {
        CellCoord coord = new CellCoord();
        coord.x = id % vCells;
        coord.y = id / vCells;
        return coord;
    }

    /// <summary>
    /// The ids of the (2 * distance + 1) square around the cell, clipped at the grid's edges.
    /// </summary>
    public List<int> GetCellsInArea(int id, int distance)
    {
        List<int> ids = new List<int>();
        CellCoord center = ConvertIDToCellCoord(id);
        for (int y = center.y - distance; y <= center.y + distance; y++)
        {
            for (int x = center.x - distance; x <= center.x + distance; x++)
            {
                if (x >= 0 && x < vCells && y >= 0 && y < hCells)
                {
                    ids.Add(y * vCells + x);
                }
            }
        }
        return ids;
    }

    /// <summary>
    /// The side of the trail, its relative right or else its relative left, whose cell is neither
    /// the player's land nor its trail; -1 when neither is.
    /// </summary>
    public int GetBaseDir(Trail trail, int playerId)
    {
        foreach (int dir in new int[] { trail.relativeRight, trail.relativeLeft })
        {
            Cell cell = GetNextCell(dir, trail.currentCellId);
            if (cell != null && cell.playerId != playerId && !IsLand(cell, playerId))
            {
                return dir;
            }
        }
        return -1;
    }

    /// <summary>
    /// The player's trail becomes its land, then every region that the land and the new trail
    /// close off from the grid's edge, starting from the baseDir side of the cell. Captured cells
    /// move to the player's ownedCells from their former owner's, and each player's score is its
    /// ownedCells.Count. Returns whether anything was captured.
    /// </summary>
    public bool ScanForExitFromCell(Cell cell, int playerId, Color color, int baseDir)
    {
        List<Player> affected = new List<Player>();
        List<Cell> trail = cellsList.FindAll(c => c.playerId == playerId && !IsLand(c, playerId));
        foreach (Cell c in trail)
        {
            Take(c, playerId, color, affected);
        }

        // Every cell that the player's land does not shut off from the grid's edge is open.
        bool[] open = new bool[cellsList.Count];
        Queue<Cell> queue = new Queue<Cell>();
        foreach (Cell c in cellsList)
        {
            if ((c.x == 0 || c.y == 0 || c.x == vCells - 1 || c.y == hCells - 1) && !IsLand(c, playerId))
            {
                open[c.id] = true;
                queue.Enqueue(c);
            }
        }
        while (queue.Count > 0)
        {
            foreach (Cell n in Neighbours(queue.Dequeue()))
            {
                if (!open[n.id] && !IsLand(n, playerId))
                {
                    open[n.id] = true;
                    queue.Enqueue(n);
                }
            }
        }

        // The closed regions beside the trail are taken, the one on the baseDir side first.
        List<Cell> seeds = new List<Cell>();
        if (cell != null)
        {
            seeds.Add(GetNextCell(baseDir, cell.id));
        }
        foreach (Cell c in trail)
        {
            seeds.AddRange(Neighbours(c));
        }
        int capturedCount = trail.Count;
        foreach (Cell seed in seeds)
        {
            if (seed == null || open[seed.id] || IsLand(seed, playerId))
            {
                continue;
            }
            Take(seed, playerId, color, affected);
            queue.Enqueue(seed);
            while (queue.Count > 0)
            {
                capturedCount++;
                foreach (Cell n in Neighbours(queue.Dequeue()))
                {
                    if (!IsLand(n, playerId))
                    {
                        Take(n, playerId, color, affected);
                        queue.Enqueue(n);
                    }
                }
            }
        }

        foreach (Player p in affected)
        {
            p.score = p.ownedCells.Count;
        }
        return capturedCount > 0;
    }

    void Take(Cell cell, int playerId, Color color, List<Player> affected)
    {
        Player former = cell.captured ? GameManager.instance.GetPlayerById(cell.owner) : null;
        if (former != null)
        {
            former.ownedCells.RemoveAll(c => c == cell);
            if (!affected.Contains(former)) affected.Add(former);
        }
        Player player = GameManager.instance.GetPlayerById(playerId);
        cell.Capture(playerId, color);
        if (player != null)
        {
            player.ownedCells.Add(cell);
            if (!affected.Contains(player)) affected.Add(player);
        }
    }

    List<Cell> Neighbours(Cell cell)
    {
        List<Cell> neighbours = new List<Cell>();
        foreach (int dir in new int[] { Cell.TO_TOP, Cell.TO_RIGHT, Cell.TO_DOWN, Cell.TO_LEFT })
        {
            Cell n = GetNextCell(dir, cell.id);
            if (n != null) neighbours.Add(n);
        }
        return neighbours;
    }

    bool IsLand(Cell cell, int playerId)
    {
        return cell.captured && cell.owner == playerId;
    }
}
