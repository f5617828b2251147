/*
 * Steers one bot on the cell grid. BotChooseDir caches the owner's cell and id, then plans up to
 * three waypoints: a border cell of its own territory (owned, captured, next to an uncaptured
 * cell), a cell reached by walking outward in a straight line, and another border cell to return
 * to. It follows the first waypoint still set. A trail piece of the main player within the bot's
 * aggressivity range overrides it, and a random border cell stands in when nothing is set. The
 * chosen direction goes to the Player's currentDirection and is rerolled if it leads onto the
 * bot's own trail or, far from the main player, into another player's cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IA : MonoBehaviour
{
	/// <summary>
	/// The Player on the same GameObject, fetched in Start; BotChooseDir needs Start to have run.
	/// </summary>
	Player player;

	// the bot has an objective cell, arrived to this cell, he want to arrive here all is life
	Cell botObjectiveStartCell;
	/// <summary>
	/// Only the first non-null waypoint, in the order start, middle, end, is followed, and new
	/// waypoints are planned only once all three are null.
	/// </summary>
	Cell botObjectiveMiddleCell;
	Cell botObjectiveEndCell;

	/// <summary>
	/// Copied from the Player at the start of each BotChooseDir call; the helpers read these
	/// copies.
	/// </summary>
	int currentCellId;
	int playerId;


	void Start()
	{
        player = GetComponent<Player>();
    }

	public void BotChooseDir()
	{
        // These copies must be refreshed before any helper runs.
        currentCellId = player.currentCellId;
		playerId      = player.playerId;

		// delete objective if reached
		CheckIfObjectiveReached();

		// the bot has to hunt something, he drop its previous destination and choose the element to hunt
		Cell destination = null;
		// default target
		if (botObjectiveStartCell == null && botObjectiveMiddleCell == null && botObjectiveEndCell == null)
		{
			// define start cell
			ChooseStartCell();

			// define middle cell
			if (botObjectiveStartCell != null)
			{
				// The middle cell is walked out from the start cell and the end cell is measured
				// from both, so each step runs only when the previous one found a cell.
				ChooseMiddleCell();
			}

			// define end cell
			if (botObjectiveMiddleCell != null)
			{
				ChooseEndCell();
			}
		}

		// we follow are objective
		if (botObjectiveStartCell != null)
		{
			destination = botObjectiveStartCell;
		}
		else if (botObjectiveMiddleCell != null)
		{
			destination = botObjectiveMiddleCell;
		}
		else if (botObjectiveEndCell != null)
		{
			destination = botObjectiveEndCell;
		}

		// hunt !!!
		Cell next = Hunt();
		// Hunt has also written its target into the active waypoint slot.
		if (next != null)
		{
			destination = next;
		}

		if (destination == null)
		{
			// The fallback cell is used for this call only and is not stored as a waypoint.
			destination = FallbackDestination();
		}

		// depart to the objective reached
		if (destination != null)
		{
			// Both checks receive the cell ChooseDirection returned, not any cell CheckForSuicide
			// rerolled to.
			Cell next2 = ChooseDirection(destination);
			CheckForSuicide(next2);
			CheckForFriends(next2);
		}
		else if (player.currentDirection == Common.DIRECTION_STOP)
		{
			// Random.Range with ints yields 0 to 3.
			player.currentDirection = UnityEngine.Random.Range(0, 4);
		}
	}

	private void CheckIfObjectiveReached()
	{
		// Each waypoint is cleared on its own, only when the bot stands on that exact cell.
		if (botObjectiveStartCell != null && currentCellId == botObjectiveStartCell.id)
		{
			botObjectiveStartCell = null;
		}

		if (botObjectiveEndCell != null && currentCellId == botObjectiveEndCell.id)
		{
			botObjectiveEndCell = null;
		}

		if (botObjectiveMiddleCell != null && currentCellId == botObjectiveMiddleCell.id)
		{
			botObjectiveMiddleCell = null;
		}
	}


	/// <summary>
	/// Returns a horizontal or vertical direction toward the main player, picked at random; ties go
	/// right or up, and -1 is returned when there is no main player.
	/// </summary>
	private int DirToPlayer()
	{
		GameObject playerGo = CellManager.instance.mainPlayer;
		int dir = -1;
		List<int> candidates = new List<int>();

		if (playerGo != null)
		{
			if (playerGo.transform.position.x >= transform.position.x)
			{
				candidates.Add(Cell.TO_RIGHT);
			}
			else
			{
				candidates.Add(Cell.TO_LEFT);
			}

			if (playerGo.transform.position.y >= transform.position.y)
			{
				candidates.Add(Cell.TO_TOP);
			}
			else
			{
				candidates.Add(Cell.TO_DOWN);
			}

			// Example: main player up and to the left gives candidates TO_LEFT and TO_TOP, each
			// with an even chance.
			dir = candidates[UnityEngine.Random.Range(0, candidates.Count)];
		}
		return dir;
	}

	/// <summary>
	/// Picks a random border cell of the bot's territory; when none exists the start waypoint stays
	/// null.
	/// </summary>
	private void ChooseStartCell()
	{
		List<Cell> availableStart = new List<Cell>();

		foreach (Cell c in player.ownedCells)
		{
			if (c.owner == playerId && c.captured == true)
			{
				int[] dirs = {Cell.TO_TOP, Cell.TO_DOWN, Cell.TO_RIGHT, Cell.TO_LEFT};

				bool hasWayOut = false;

				foreach (int d in dirs)
				{
					Cell n = CellManager.instance.GetNextCell(d, c.id);
					// A neighbour counts only if it exists and is not captured.
					if (n != null && n.captured == false)
					{
						hasWayOut = true;
						break;
					}
				}

				if (hasWayOut == true) availableStart.Add(c);
			}
		}

		if (availableStart.Count > 0)
		{
			botObjectiveStartCell = availableStart[UnityEngine.Random.Range(0, availableStart.Count)];
		}
	}

	private void ChooseMiddleCell()
	{
		// middle
		int distanceFromMiddle = UnityEngine.Random.Range(3, 11);

		int playerDir = DirToPlayer();
		List<int> dirList = new List<int>();
		int[] dirs = {Cell.TO_TOP, Cell.TO_RIGHT, Cell.TO_DOWN, Cell.TO_LEFT};
		Cell nextCell = CellManager.instance.GetNextCell(playerDir, botObjectiveStartCell.id);
		// The player's direction is only taken when the next cell is not the bot's own. With no
		// player, playerDir is -1 and GetNextCell receives -1.
		if (nextCell != null && nextCell.owner != playerId)
		{
			// The direction toward the player is then the only candidate; otherwise one of the
			// four is drawn at random.
			dirList.Add(playerDir);
		}

		int rdmDir = 0;
		if (dirList.Count > 0)
		{
			rdmDir = dirList[UnityEngine.Random.Range(0, dirList.Count)];
		}
		else
		{
			rdmDir = dirs[UnityEngine.Random.Range(0, dirs.Length)];
		}

		// set favorite direction, used after
		if (rdmDir == Cell.TO_TOP || rdmDir == Cell.TO_DOWN)
		{
			player.favoriteDirection = "horizontal";
		}
		else
		{
			player.favoriteDirection = "vertical";
		}

		Cell tmpCell = botObjectiveStartCell;
		int index = 0;
		// The do-while takes up to distanceFromMiddle + 1 steps, e.g. 4 for a distance of 3, and
		// stops at a null cell, leaving the last cell reached; if the first step is null, the
		// middle waypoint stays null.
		do
		{
			tmpCell = CellManager.instance.GetNextCell(rdmDir, tmpCell.id);

			if (tmpCell != null)
			{
				botObjectiveMiddleCell = tmpCell;
			}
			index++;
		}
		while (index <= distanceFromMiddle && tmpCell != null);
	}


	/// <summary>
	/// Picks the return border cell, preferring one far enough across from the start cell along the
	/// axis the bot did not walk on.
	/// </summary>
	private void ChooseEndCell()
	{
		// list of cells on the axe
		List<Cell> availableOnAxeCells = new List<Cell>();
		List<Cell> availableOnAxeCellsOut = new List<Cell>();

		// find axe cells, out of the player or not
		float maxHeight = 0;
		float maxWidth = 0;

		foreach (Cell c in player.ownedCells)
		{
			if (c.owner == playerId && c.captured == true)
			{
				int[] dirs = {Cell.TO_TOP, Cell.TO_DOWN, Cell.TO_RIGHT, Cell.TO_LEFT};

				// has way out
				bool hasWayOut = false;

				foreach (int d in dirs)
				{
					Cell n = CellManager.instance.GetNextCell(d, c.id);
					if (n != null && n.captured == false)
					{
						hasWayOut = true;
						break;
					}
				}

				// maxWidth and maxHeight span every owned captured cell, not only border cells,
				// measured from the middle cell.
				float xDistEnd = Mathf.Abs (botObjectiveMiddleCell.position.x - c.position.x);
				float yDistEnd = Mathf.Abs (botObjectiveMiddleCell.position.y - c.position.y);

				if (xDistEnd > maxWidth)
				{
					maxWidth = xDistEnd;
				}

				if (yDistEnd > maxHeight)
				{
					maxHeight = yDistEnd;
				}

				if (hasWayOut == true) availableOnAxeCells.Add(c);
			}
		}


		// choose end cell
		float minVal = 0;
		float minVal2 = 3;
		float minPlayerAttackRange = 0; // player had a cell at this range maximum
		Vector3 playerPos = Vector3.zero;

		GameObject playerGo = CellManager.instance.mainPlayer;
		if (playerGo != null && player != null)
		{
			playerPos = playerGo.transform.position;
		}

		// A middle cell in another row means the walk was vertical, so candidates are filtered by
		// column distance from the start; a walk in another column filters by row distance.
		if (botObjectiveMiddleCell.position.y != botObjectiveStartCell.position.y)
		{
			// max for the bot to attack the player
			if (playerGo != null && player != null && Vector3.Distance(playerPos, player.gameObject.transform.position) > minPlayerAttackRange)
			{
				// Float Random.Range includes both ends: maxWidth 8 gives a threshold from 3 to 9.
				// With minPlayerAttackRange 0, this branch runs whenever a main player exists away
				// from the bot's exact position.
				minVal = UnityEngine.Random.Range(minVal2, maxWidth + 1);
			}
			else
			{
				minVal = maxWidth;
			}
		}
		else if (botObjectiveMiddleCell.position.x != botObjectiveStartCell.position.x)
		{
			// max for the bot to attack the player
			if (playerGo != null && player != null && Vector3.Distance(playerPos, player.gameObject.transform.position) > minPlayerAttackRange)
			{
				minVal = UnityEngine.Random.Range(minVal2, maxHeight + 1);
			}
			else
			{
				minVal = maxHeight;
			}
		}


        // If the middle cell equals the start cell on both axes, neither branch adds a cell.
        foreach (Cell c in availableOnAxeCells)
        {
			if (botObjectiveMiddleCell.position.y != botObjectiveStartCell.position.y)
			{
				var result = Mathf.Abs (c.position.x - botObjectiveStartCell.position.x);
				if (result >= minVal)
				{
					availableOnAxeCellsOut.Add(c);
				}
			}
			else if (botObjectiveMiddleCell.position.x != botObjectiveStartCell.position.x)
			{
				var result = Mathf.Abs (c.position.y - botObjectiveStartCell.position.y);
				if (result >= minVal)
				{
					availableOnAxeCellsOut.Add(c);
				}
			}
        }

		// take the destination
        if (availableOnAxeCellsOut.Count > 0)
        {
			botObjectiveEndCell = availableOnAxeCellsOut[UnityEngine.Random.Range(0, availableOnAxeCellsOut.Count)];
        }
        else
        {
			botObjectiveEndCell = availableOnAxeCells[UnityEngine.Random.Range(0, availableOnAxeCells.Count)];
        }
	}


	// try to hunt something in aggressivity range
	Cell Hunt()
	{
		Cell hunted = null;
		float minDist = Mathf.Infinity;
		int aggressivity = player.aggressivity;

		// hunt player
        if (CellManager.instance.mainPlayer != null)
		{
			Player mainPlayer = CellManager.instance.mainPlayer.GetComponent<Player>();

			foreach (GameObject tailGo in mainPlayer.tailGoList)
			{
				Trail trail = tailGo.GetComponent<Trail>();
				CellCoord huntedCell = CellManager.instance.ConvertIDToCellCoord(trail.currentCellId);
				CellCoord currentCell = CellManager.instance.ConvertIDToCellCoord(player.currentCellId);

				float dist = Mathf.Sqrt(Mathf.Pow(huntedCell.x - currentCell.x, 2) + Mathf.Pow(huntedCell.y - currentCell.y, 2));
				if (dist <= aggressivity && dist < minDist)
				{
					minDist = dist;
					hunted = CellManager.instance.GetCell(trail.currentCellId);

					// Each closer hit also overwrites the waypoint slot that BotChooseDir would
					// follow: start if set, else middle, else end.
					if (botObjectiveStartCell != null)
					{
						botObjectiveStartCell = hunted;
					}
					else if (botObjectiveMiddleCell != null)
					{
						botObjectiveMiddleCell = hunted;
					}
					else
					{
						botObjectiveEndCell = hunted;
					}
				}
			}
		}

		return hunted;
	}

	// choose a random cell to reach if no other targets
	Cell FallbackDestination()
	{
		List<Cell> availableOnAxeCells = new List<Cell>();

		foreach (Cell c in player.ownedCells)
		{
			if (c.owner == playerId && c.captured == true)
			{
				int[] dirs = {Cell.TO_TOP, Cell.TO_DOWN, Cell.TO_RIGHT, Cell.TO_LEFT};

				bool hasWayOut = false;

				foreach (int d in dirs)
				{
					Cell n = CellManager.instance.GetNextCell(d, c.id);
					if (n != null && n.captured == false)
					{
						hasWayOut = true;
						break;
					}
				}

				if (hasWayOut == true && c != null) availableOnAxeCells.Add(c);
			}
		}

		// take the destination
        if (availableOnAxeCells.Count > 0)
        {
			return availableOnAxeCells[UnityEngine.Random.Range(0, availableOnAxeCells.Count)];
        }
        else
        {
            // Cell ids are drawn from 0 up to, but not including, hCells times vCells.
            return CellManager.instance.GetCell(UnityEngine.Random.Range(0, CellManager.instance.hCells * CellManager.instance.vCells));
		}
	}

	/// <summary>
	/// Sets currentDirection to move one axis at a time toward toReach and returns the next cell
	/// that way, which may be null.
	/// </summary>
	Cell ChooseDirection(Cell toReach)
	{
		Vector2 dest = toReach.position;
		int dirHoriz = Cell.TO_LEFT;
		int dirVert  = Cell.TO_DOWN;
		if (dest.x > transform.position.x) dirHoriz = Cell.TO_RIGHT;
		if (dest.y > transform.position.y) dirVert  = Cell.TO_TOP;
		// In the same column, both candidates point vertically.
		if (dest.x == transform.position.x) dirHoriz = dirVert;

		int arrivedDirection = 0;
		// "vertical" moves along y until the rows match; any other value moves along x first.
		// Example: destination up and right with "vertical" gives TO_TOP.
		if (player.favoriteDirection == "vertical")
		{
			if (dest.y != transform.position.y)
			{
				arrivedDirection = dirVert;
			}
			else
			{
				arrivedDirection = dirHoriz;
			}
		}
		else
		{
			if (dest.x != transform.position.x)
			{
				arrivedDirection = dirHoriz;
			}
			else
			{
				arrivedDirection = dirVert;
			}
		}

		int prevDir = player.currentDirection;
		player.currentDirection = arrivedDirection;

		// A direct reversal is replaced by the perpendicular candidate: horizontal reversals take
		// dirVert, vertical ones dirHoriz.
		if (prevDir == Cell.TO_LEFT  && player.currentDirection == Cell.TO_RIGHT)
		{
			player.currentDirection = dirVert;
		}
		else if (prevDir == Cell.TO_RIGHT && player.currentDirection == Cell.TO_LEFT)
		{
			player.currentDirection = dirVert;
		}
		else if (prevDir == Cell.TO_DOWN && player.currentDirection == Cell.TO_TOP)
		{
			player.currentDirection = dirHoriz;
		}
		else if (prevDir == Cell.TO_TOP && player.currentDirection == Cell.TO_DOWN)
		{
			player.currentDirection = dirHoriz;
		}

		return CellManager.GetInstance().GetNextCell(player.currentDirection, currentCellId);
	}


	// suicide prevention
	private void CheckForSuicide(Cell next)
	{
		List <int> trailToAvoid = new List<int>();
		for (int i = 0; i < player.tailGoList.Count ; i++)
		{
			if (player.tailGoList[i] != null)
			{
				trailToAvoid.Add(player.tailGoList[i].GetComponent<Trail>().currentCellId);
			}
		}

		if (next != null && trailToAvoid.Contains(next.id))
		{
			int index = 0;
			// Up to 10 random tries; the last direction is kept even if it still leads onto the
			// trail or off the grid.
			do
			{
				player.currentDirection = UnityEngine.Random.Range(0, 4);
				next = CellManager.GetInstance().GetNextCell(player.currentDirection, currentCellId);
				index++;
			}
			while (next != null && trailToAvoid.Contains(next.id) && index < 10);

			// delete objectives ot make a new choice
			botObjectiveStartCell  = null;
			// All waypoints are cleared so the next call plans afresh.
			botObjectiveMiddleCell = null;
			botObjectiveEndCell    = null;
		}
	}

	/// <summary>
	/// While the main player is more than 15 units away, rerolls the direction when the next cell
	/// is marked by a player other than the main player and is uncaptured or not owned by that
	/// player.
	/// </summary>
	private void CheckForFriends(Cell next)
	{
		if (next != null)
		{
			GameObject playerGo = CellManager.instance.mainPlayer;
			if (playerGo != null && player != null)
			{
				Vector3 playerPos = playerGo.transform.position;

				if (Vector3.Distance(playerPos, player.gameObject.transform.position) > 15f && next.playerId > 0 && (next.captured == false || next.owner != next.playerId) && next.playerId != playerGo.GetComponent<Player>().playerId)
				{
					int index2 = 0;
					do
					{
						player.currentDirection = UnityEngine.Random.Range(0, 4);
						next = CellManager.GetInstance().GetNextCell(player.currentDirection, currentCellId);
						index2++;
					}
					while (next != null && next.playerId > 0 && next.captured == false && index2 < 10);

					// take objective
					botObjectiveStartCell  = null;
					botObjectiveMiddleCell = null;
					// The end waypoint becomes a fallback border cell, so the bot heads back
					// toward its territory.
					botObjectiveEndCell    = FallbackDestination();
				}
			}
		}
	}
}
