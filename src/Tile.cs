/*
 * Plain component holding a tile's ids, owner, capture flag, visual child objects and a debug
 * string.
 */
using UnityEngine;

public class Tile : MonoBehaviour
{
    public int playerId;
    public int owner;
    public bool captured;

    public int id;
    public GameObject shadow;
    public GameObject texture;

    public string debug;
}
