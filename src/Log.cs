/*
 * Records every listed player's score once per second, keyed by player id and then by whole
 * seconds since the level loaded; export writes them as semicolon-separated lines.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class Log : MonoBehaviour
{
	static public Log instance;

    public Hashtable datas = new Hashtable();

	void Start ()
	{
		instance = this;
		// LogScore restarts itself each second.
		StartCoroutine(LogScore());
	}

	void Update ()
	{
		
	}

    public IEnumerator LogScore()
    {
        // The same list GameManager sorts in place.
        List<Player> players = GameManager.instance.GetPlayers();

        foreach (Player p in players)
        {
            if (!datas.ContainsKey(p.playerId))
            {
                datas.Add(p.playerId, new Hashtable());
            }

            Hashtable scores = (Hashtable) datas[p.playerId];

            // Keys are floored seconds: 12.7 s becomes 12.
            scores.Add(Mathf.FloorToInt(Time.timeSinceLevelLoad), p.score);
        }

        yield return new WaitForSeconds(1);
        StartCoroutine(LogScore());
    }

	/// <summary>
	/// Writes the recorded scores, one "player id;second;score" line each, to scoreLog.csv in
	/// Application.persistentDataPath.
	/// </summary>
	public void export()
	{
		List<string> lines = new List<string>();
		// Ids and seconds are written in ascending order.
		foreach (int id in datas.Keys.Cast<int>().OrderBy(k => k))
		{
			Hashtable scores = (Hashtable) datas[id];
			foreach (int second in scores.Keys.Cast<int>().OrderBy(k => k))
			{
				lines.Add(id + ";" + second + ";" + scores[second]);
			}
		}
		File.WriteAllLines(Application.persistentDataPath + "/scoreLog.csv", lines);
	}
}
