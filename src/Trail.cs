/*
 * Data holders for grid movement: CellCoord pairs an integer x and y, and Trail stores a cell id,
 * direction, speed, next cell, owner and four relative direction values.
 */
using UnityEngine;

public struct CellCoord
{
    public int x;
    public int y;

}

public class Trail : MonoBehaviour
{
    public int currentCellId;
    public int currentDir;
    public float speed = 0.1f;
    public Cell nextCell;
    public int owner;
    public Player playerOwner;
    public int relativeTop;
    public int relativeRight;
    public int relativeDown;
    public int relativeLeft;

    public bool isTurn;
}
