using UnityEngine;

/// <summary>
/// One cell of the grid. playerId marks the trail or the land standing on it (0 for none), owner
/// is the player whose land it is. The tile in prefabInstance shows it.
/// </summary>
public class Cell
{
    public const int TO_TOP = Common.DIRECTION_TOP;
    public const int TO_RIGHT = Common.DIRECTION_RIGHT;
    public const int TO_DOWN = Common.DIRECTION_DOWN;
    public const int TO_LEFT = Common.DIRECTION_LEFT;

    public int id;
    public int x;
    public int y;
    public Vector3 position;

    public int playerId;
    public int owner;
    public bool captured;
    public bool justCaptured;
    public Color color = Color.white;

    public GameObject prefabInstance;

    public void Capture(int playerId, Color color)
    {
        // A trail of another player that stands on the cell keeps its mark, as in Release.
        if (this.playerId == 0 || this.playerId == owner)
        {
            this.playerId = playerId;
        }
        owner = playerId;
        captured = true;
        justCaptured = true;
        this.color = color;
        prefabInstance.GetComponent<SpriteRenderer>().color = color;
        PullCell();
        UpdateTile();
    }

    public void Release()
    {
        // A trail of another player that stands on the cell keeps its mark.
        if (playerId == owner)
        {
            playerId = 0;
        }
        owner = 0;
        captured = false;
        justCaptured = false;
        color = Color.white;
        prefabInstance.GetComponent<SpriteRenderer>().color = color;
        Tile tile = prefabInstance.GetComponent<Tile>();
        tile.shadow.SetActive(false);
        tile.texture.SetActive(false);
        PullCell();
        UpdateTile();
    }

    /// <summary>
    /// The shadow shows under land whose lower neighbour is not land of the same owner.
    /// </summary>
    public void AssignBottomborder()
    {
        Cell below = CellManager.instance.GetNextCell(TO_DOWN, id);
        prefabInstance.GetComponent<Tile>().shadow.SetActive(captured && !IsSameLand(below));
    }

    /// <summary>
    /// The texture shows the owner's colour on the edge cells of its land.
    /// </summary>
    public void AssignCorner()
    {
        bool edge = false;
        foreach (int dir in new int[] { TO_TOP, TO_RIGHT, TO_DOWN, TO_LEFT })
        {
            edge = edge || !IsSameLand(CellManager.instance.GetNextCell(dir, id));
        }
        GameObject texture = prefabInstance.GetComponent<Tile>().texture;
        texture.SetActive(captured && edge);
        texture.GetComponent<SpriteRenderer>().color = ColorManager.instance.GetDarkColor(color);
    }

    /// <summary>
    /// Lowers the tile while another player's trail stands on it; PullCell raises it back.
    /// </summary>
    public void PushCell()
    {
        prefabInstance.transform.position = new Vector3(position.x, position.y - 0.1f, prefabInstance.transform.position.z);
    }

    public void PullCell()
    {
        prefabInstance.transform.position = new Vector3(position.x, position.y, prefabInstance.transform.position.z);
    }

    bool IsSameLand(Cell other)
    {
        return other != null && other.captured && other.owner == owner;
    }

    void UpdateTile()
    {
        Tile tile = prefabInstance.GetComponent<Tile>();
        tile.playerId = playerId;
        tile.owner = owner;
        tile.captured = captured;
    }
}
