/*
 * Runs the game session. Start picks a UI language, builds the grid, spawns bots and loads saved
 * progress. It then either loads the tutorial scene, or shows the menu and starts two
 * self-restarting coroutines: one adds a bot every five seconds and one refreshes the leaderboard
 * every three. StartGame chooses between the extra-life ad screen and spawning the main player.
 * GameEnd chooses between an interstitial and GameEndProcess, which records scores, logs
 * analytics, saves and returns to the menu. The players list is sorted in place by the score
 * methods and handed out by reference through GetPlayers.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start, so it stays null until this component's Start has run; Log reads the
	/// player list through it.
	/// </summary>
	public static GameManager instance;

	public string savedNickname = string.Empty;
	
	/// <summary>
	/// Shown on the menu and saved; GameEndProcess caps it at the grid's cell count, while
	/// UpdatePlayerScore can set it during a game.
	/// </summary>
	public int bestScore;
	int bestKill;

	int lastScore;
	int lastKill;

	/// <summary>
	/// Saved and loaded with progress; while it is true, StartGame never offers the extra-life
	/// screen.
	/// </summary>
	public bool extralife = false;
	private bool hasSeenTuto;

	/// <summary>
	/// Skin id set by ChangeSkin, saved, and copied onto the main player in SpawnPlayer.
	/// </summary>
	private int currentEmote = 0;

	/// <summary>
	/// chronoStart is set in SpawnPlayer and chronoEnd in GameEndProcess; their difference in
	/// seconds is logged as the game's length.
	/// </summary>
	private float chronoStart;
	private float chronoEnd;

	public GameObject trailPrefab;
    public GameObject botPrefab;

    /// <summary>
    /// Set by ChangeControl, saved, passed to the UI menus and logged at each game start.
    /// </summary>
    private int currentControl = 0;

	public GameObject Score;
	public GameObject scoreSlotPlayer;
	public GameObject highScore;
    public GameObject scoreOverHighScore;

    /// <summary>
    /// Finished games, incremented in GameEndProcess and saved; a value of zero with the tutorial
    /// seen marks the first home-page visit in Start.
    /// </summary>
    public int nbParties = 0;

    // Ads
    public float nextLifeTime = 0.0f;
    /// <summary>
    /// Measured on Time.time's clock; zero or less means no interstitial has been scheduled yet,
    /// and GameEnd then schedules one 60 s ahead.
    /// </summary>
    public float nextInterstitialTime = 0.0f;
    /// <summary>
    /// Compared with Common.RewardedVideoMode.RETRY in StartGame; Start resets it to 0.
    /// </summary>
    public int rewardedVideoMode = 0;

    public int abTestGroupe = 0;

    /// <summary>
    /// Sorted in place by cell count in UpdatePlayerScore and by score in UpdateScore, so its order
    /// depends on which ran last.
    /// </summary>
    List<Player> players = new List<Player>();
    /// <summary>
    /// Both the cap SpawnBots checks against players.Count and the number of bots spawned in Start.
    /// </summary>
    public int nbBot = 20;

    public bool newGame = true;

    /// <summary>
    /// Leaderboard rows; UpdatePlayerScore and UpdateScore index the first five, so the list needs
    /// at least five entries.
    /// </summary>
    public List<GameObject> playersScoreSlot = new List<GameObject>();


	void Start()
	{
		instance = this;

        //reset
        rewardedVideoMode = 0;

		// date format
		var date = DateTime.UtcNow;
		Debug.Log(date.ToString("yyyy-MM-dd\'T\'HH:mm:ss"));
		
		// tentative de forcer les langues de la locale systeme
		string systemLang = Application.systemLanguage.ToString();
		// Application.systemLanguage names are mapped to Lean localization names; any language
		// outside these six falls back to English.
		if (systemLang == "French")
		{
			Lean.LeanLocalization.CurrentLanguage = "French";
		}
		else if (systemLang == "Spanish")
		{
			Lean.LeanLocalization.CurrentLanguage = "Spanish";
		}
		else if (systemLang == "Italian")
		{
			Lean.LeanLocalization.CurrentLanguage = "Italian";
		}
		else if (systemLang == "Portuguese")
		{
			Lean.LeanLocalization.CurrentLanguage = "Portuguese";
		}
		else if (systemLang == "Russian")
		{
			Lean.LeanLocalization.CurrentLanguage = "Russian";
		}
		else if (systemLang == "German")
		{
			Lean.LeanLocalization.CurrentLanguage = "German";
		}
		else
		{
			Lean.LeanLocalization.CurrentLanguage = "English";
		}

        // The grid is created before the first nbBot bots are spawned, and SpawnBots reads
        // CellManager's hCells and vCells.
        CellManager.instance.CreateGrid(nbBot);

		SpawnBots(nbBot);
		Application.targetFrameRate = 60;
		SimplePool.Preload(trailPrefab, 100);

        // Only a non-empty nickname overwrites the NicknameText field, and this runs before
        // LoadProgress, so it uses savedNickname as it stands at this point.
        if (savedNickname != string.Empty)
        {
            GameObject.Find("NicknameText").GetComponent<Text>().text = savedNickname;
        }

        LoadProgress();

		// Three paths: tutorial seen in this run stores the flag and saves; never seen loads the
		// tutorial scene and returns before the menu, coroutines and playerScorePosition are set
		// up; seen in an earlier run goes straight to the menu.
		if (TutoManager.hasBeenSeen)
		{
			if (nbParties <= 0)
            {
                // first time the user see the home page
                AnalyticsManager.LogCustomEvent("FirstHomePage 102", 0f);
            }

            hasSeenTuto = true;
            SaveProgress();
		}
		else if (!hasSeenTuto)
		{
            AnalyticsManager.SetAppLaunchFirst();
            AnalyticsManager.LogCustomEvent("GameLaunch 102", 0f);

			ShowTuto();
			return;
		}
				
		AnalyticsManager.MixPanelInitPlayerDatas();

		ShowMenu();
		// Both coroutines restart themselves, so each is started only once here.
		StartCoroutine(SpawnBotsRoutine());
		StartCoroutine(UpdateScoreRoutine());

        // Taken before any tween has moved the slot; UpdatePlayerScore moves the slot back to this
        // Y when the player ranks outside the top five.
        playerScorePosition = scoreSlotPlayer.transform.position;
	}

	private Vector3 playerScorePosition;
	/// <summary>
	/// Places the main player's own slot on the leaderboard and fills the high-score bar; it does
	/// nothing while no main player exists.
	/// </summary>
	public void UpdatePlayerScore()
	{
		if (CellManager.instance.mainPlayer != null)
		{
			var player = CellManager.instance.mainPlayer.GetComponent<Player> ();

			int rank = 0;
			int index = 0;
			int maxPlayerScore = 0;

			// Descending by owned cell count, so a player's position in the list is its rank.
			players.Sort((Player a, Player b) =>
			{
				return b.ownedCells.Count.CompareTo(a.ownedCells.Count);
			});

			// index is the 1-based position and the loop stops at the main player, so
			// maxPlayerScore is the highest score among players ranked at or above it; if the
			// player is not in the list, index ends at players.Count.
			foreach (Player p in players)
			{
				index++;

				maxPlayerScore = Mathf.Max (maxPlayerScore, p.score);

				if (p.playerId == player.playerId)
				{
					rank = index;
					break;
				}
			}

			scoreSlotPlayer.GetComponent<ScoreSlot> ().SetColor (player.color);
			scoreSlotPlayer.GetComponent<ScoreSlot> ().SetPosition (index - 1);
			scoreSlotPlayer.GetComponent<ScoreSlot> ().SetPoints (player.score, player.name);
			float numCell = player.ownedCells.Count;
			// If every player scanned so far has a score of 0, the bar is empty.
			float calcul = maxPlayerScore > 0 ? numCell / maxPlayerScore : 0f;
			scoreSlotPlayer.GetComponent<ScoreSlot>().SetWidth(calcul);

			// enable all the running slots
			for (int i = 0; i < 5; i++)
			{
				// All five rows are re-enabled first so the row hidden on the previous call comes
				// back.
				playersScoreSlot[i].SetActive(true);
			}

			// Example: rank 3 gives index 3, so the slot tweens over 1 s to the Y of
			// playersScoreSlot[2] and that row is hidden, the player's slot standing in for it.
			if (index - 1 < 5)
			{
				scoreSlotPlayer.transform.DOMoveY(playersScoreSlot[index - 1].transform.position.y, 1f);
				playersScoreSlot[index - 1].SetActive(false);
			}
			else
			{
				scoreSlotPlayer.transform.DOMoveY(playerScorePosition.y, 1f);
			}


			// Both values are read before bestScore can change below.
			float playerHighscore = player.score;
			float highscore = bestScore;

			// SLOTS
			scoreOverHighScore.SetActive(true);
			highScore.SetActive(true);

			// bestScore is set to the live score once the owned cell count reaches it.
			if (player.ownedCells.Count >= bestScore)
			{
				bestScore = player.score;
			}

			scoreOverHighScore.GetComponent<ScoreSlot>().SetColor(player.color);
			highScore.GetComponent<ScoreSlot>().SetHighScorePoints(bestScore);
			scoreOverHighScore.GetComponent<ScoreSlot>().SetHighScorePoints(player.score);

			// playerHighscore is read before bestScore is updated. With no best score yet, any score
			// stands at the best and the width is full.
			scoreOverHighScore.GetComponent<ScoreSlot>().setHighscoreWidth(highscore > 0 ? playerHighscore / highscore : 1f);
		}
	}

	/// <summary>
	/// Returns the score as a percentage of all grid cells, truncated to two decimals. Example: 37
	/// on a 40 by 50 grid gives 37 / 2000 * 10000 = 185, floored, then / 100 = 1.85.
	/// </summary>
	public static float ScoreIntToPercent(int score)
	{
		float calcul = Mathf.Floor((float) score / (CellManager.instance.hCells * CellManager.instance.vCells) * 10000);
		return calcul / 100;
	}

    public int GetControl()
    {
        return currentControl;
    }

	public List<Player> GetPlayers()
    {
        return players;
    }

    public void AddPlayer(Player p)
    {
        players.Add(p);
    }

    /// <summary>
    /// Besides leaving the list, the player's color c goes back to ColorManager.
    /// </summary>
    public void RemovePlayer(Player p, Color c)
    {
        players.Remove(p);
        ColorManager.instance.ReleaseColor(c);
    }

    /// <summary>
    /// Linear search; returns null when no player has this id.
    /// </summary>
    public Player GetPlayerById(int id)
    {
        foreach (Player p in players)
        {
            if (p.playerId == id)
            {
                return p;
            }
        }

        return null;
    }

    public void StartGame()
    {
        // In retry mode the player spawns directly, with no extra-life check or rescheduling.
        if (rewardedVideoMode == Common.RewardedVideoMode.RETRY)
        {
            SpawnPlayer();
        }
        else
        {
            bool showVideo = false;
            // A nickname of "Showvideo" puts nextLifeTime one second in the past so the check
            // below passes at once.
            if (savedNickname == "Showvideo")
            {
                nextLifeTime = Time.time - 1;
            }

            // check if the next life is ready
            if (nextLifeTime > 0 && nextLifeTime < Time.time && !extralife && AdManager.instance.HasRewardedVideoReady())
            {
                showVideo = true;

                UIManager.instance.ShowExtraLifeScreen();
                AnalyticsManager.LogCustomEvent("ShowExtraLifePopup", 1);
            }
            else
            {
                SpawnPlayer();
            }

            // manage apparition of next life
            if (nextLifeTime <= 0 || nextLifeTime < Time.time)
            {
                if (showVideo || nextLifeTime <= 0)
                {
                    int nextTime = UnityEngine.Random.Range(2, 5);
                    int nextTimeSeconds = nextTime * 60;

                    nextLifeTime = Time.time + nextTimeSeconds;
                }
            }
        }

    }

    // this time to fetch ads is for users that die and restart quickly, because maybe they completed the rewarded video and go back, in this case we dont want to fetch, cause they already watch a video et we want to avoid to many views for one user in a time window
    IEnumerator DelayFetchAdsFromSpawn()
    {
        yield return new WaitForSeconds(2);
        AdManager.instance.FetchVideos();
        AdManager.instance.FetchInterstitials();
    }

	/// <summary>
	/// Creates the main player from the bot prefab with isPlayer set, names it from the
	/// NicknameText field, closes the menu and starts the game clock.
	/// </summary>
	public void SpawnPlayer()
	{
        StartCoroutine(DelayFetchAdsFromSpawn());
		UIManager.instance.HideExtraLifeScreen ();
		UIManager.instance.RefreshHearthState ();

		UIManager.instance.ShowScores();
		UIManager.instance.showControl(currentControl);

		string name = GameObject.Find("NicknameText").GetComponent<Text>().text;

		if (name == string.Empty)
		{
			// Random.Range with ints excludes the maximum, so the suffix runs from 100 to 9999.
			name = "Guest_" + UnityEngine.Random.Range (100, 10000);
		}

        savedNickname = name;

		UIManager.instance.HideMenu ();

		GameObject playerGo = Instantiate (botPrefab, new Vector3(1000, 1000, -2), Quaternion.identity);
		// Bot AI and the score code read the main player through CellManager.mainPlayer.
		CellManager.instance.mainPlayer = playerGo;

		playerGo.GetComponent<Player> ().isPlayer = true;
		// Sorting order is the cell count times three, e.g. 3600 on a 30 by 40 grid; bots get the
		// same value.
		playerGo.GetComponent<Player> ().pseudo.GetComponent<MeshRenderer>().sortingOrder = (CellManager.instance.hCells * CellManager.instance.vCells) * 3;

		playerGo.name = savedNickname;
		playerGo.GetComponent<Player> ().name = savedNickname;
		playerGo.GetComponent<Player>().currentEmote = currentEmote;

		AnalyticsManager.LogCustomEvent ("GameStartWithControl", currentControl);
		AnalyticsManager.LogProgression (GameAnalyticsSDK.GAProgressionStatus.Start, "Game", "_", "_", 0);

		foreach (var b in playersScoreSlot)
		{
			b.SetActive(true);
		}

		// GameEndProcess subtracts this to get the game's length.
		chronoStart = Time.time;
	}

    /// <summary>
    /// Hands the respawn to the main player's ExtraLifeThenRespawn coroutine; it does nothing
    /// without a main player.
    /// </summary>
    public void RespawnPlayer()
    {
        UIManager.instance.HideGameOverScreen();
        GameObject playerGO = CellManager.instance.mainPlayer;
        if (playerGO != null)
            StartCoroutine (playerGO.GetComponent<Player> ().ExtraLifeThenRespawn ());
    }

    /// <summary>
    /// Ends the current game through ProceedToDeath(true) on the main player, if there is one.
    /// </summary>
    public void ReturnToHome()
    {
        UIManager.instance.HideGameOverScreen();

		GameObject playerGO = CellManager.instance.mainPlayer;

		if (playerGO != null)
        	playerGO.GetComponent<Player>().ProceedToDeath(true);
    }

    public void Replay()
    {
        UIManager.instance.HideGameOverScreen();
    }

    public void UpdateScore()
    {
        // UnityEngine.Object converts to bool, false when Score is unassigned or destroyed.
        if (Score == true)
		{
            // UpdatePlayerScore runs with cell-count order first; the list is then resorted by
            // score for the rows and the crown.
            UpdatePlayerScore();

            // order players by score
            players.Sort((Player a, Player b) =>
            {
                return b.score.CompareTo(a.score);
            });

            int index = 0;
            int maxPlayerScore = 0;

            foreach (Player p in players)
            {
                // Only the first player after sorting wears the crown; List.Sort is unstable, so
                // equal scores can swap places between calls.
                if (index == 0)
				{
					p.crown.SetActive (true);
                }
				else
				{
					p.crown.SetActive (false);
				}

                if (index == 0)
                {
                    maxPlayerScore = p.score;
                }

                // Only the first five players get a row.
                if (index < 5)
                {
                    GameObject slot = playersScoreSlot[index];

                    slot.GetComponent<ScoreSlot> ().SetColor (p.color);
                    slot.GetComponent<ScoreSlot> ().SetPosition (index);
                    slot.GetComponent<ScoreSlot> ().SetPoints (p.score, p.name);
					float numCell = p.ownedCells.Count;
					// The bar width is owned cells divided by the leader's score. A leader with a
					// score of 0 leaves the bars empty.
					float calcul = maxPlayerScore > 0 ? numCell / maxPlayerScore : 0f;
                    slot.GetComponent<ScoreSlot> ().SetWidth (calcul);
                }

				index++;
            }
		}
    }

	/// <summary>
	/// Each pass starts a new coroutine after 3 s, so updates continue until this component stops
	/// running coroutines.
	/// </summary>
	IEnumerator UpdateScoreRoutine()
	{
		UpdateScore();
		yield return new WaitForSeconds(3);
		StartCoroutine (UpdateScoreRoutine());
	}


    /// <summary>
    /// Adds one bot every 5 s; SpawnBots ignores the call once the cap is reached.
    /// </summary>
    IEnumerator SpawnBotsRoutine()
    {
        SpawnBots(1);

        yield return new WaitForSeconds(5);
        StartCoroutine(SpawnBotsRoutine());
    }


    public void SpawnBots(int nb)
    {
        // The cap is checked once against players.Count, before the loop; the loop itself does not
        // recheck it.
        if (players.Count >= nbBot)
        {
            return;
        }

        for (int i = 0; i < nb; i++)
        {
            // Each bot is parented under the object named BotContainer, looked up by name on every
            // spawn.
            GameObject bot = Instantiate(botPrefab, new Vector3(1000, 1000, -1), Quaternion.identity);
            bot.GetComponent<Player>().isPlayer = false;
            bot.GetComponent<Player>().pseudo.GetComponent<MeshRenderer>().sortingOrder = (CellManager.instance.hCells * CellManager.instance.vCells) * 3;
            bot.transform.parent = GameObject.Find("BotContainer").transform;

            bot.GetComponent<Player>().currentEmote = 0;
        }
    }

    /// <summary>
    /// Waits the given number of seconds, then spawns one bot under the usual cap.
    /// </summary>
    public IEnumerator DelayedRespawn(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        SpawnBots(1);
    }

    public void RestartMap()
    {
        // A copy of the list is iterated because Die can remove the player from players.
        // They die without the explosion, so they leave players at once and the new bots fit
        // under the cap.
        foreach (Player p in players.ToArray())
        {
            if (p.isPlayer == false)
            {
                p.Die(false, false);
            }
        }

        // nbBot - 1 bots are spawned after every bot has died.
        SpawnBots(nbBot - 1);
    }

    public void ShowMenu()
    {
        // Kill counts are passed as strings and scores as ints.
        UIManager.instance.ShowMenu(savedNickname, lastScore, bestScore, lastKill.ToString(), bestKill.ToString());
    }

    public void ShowControlMenu()
    {
        UIManager.instance.ShowControlMenu(currentControl);
    }

    public void ShowSkinMenu()
    {
        UIManager.instance.ShowSkinMenu();
    }

    /// <summary>
    /// The choice is saved at once, before the menu is shown again.
    /// </summary>
    public void ChangeSkin(int skinId)
    {
        AnalyticsManager.LogCustomEvent ("ChangeSkin", skinId);

        currentEmote = skinId;
        SaveProgress();

        UIManager.instance.HideSkinMenu();
        ShowMenu();
    }

    public void ChangeControl(int control)
    {
        AnalyticsManager.LogCustomEvent ("ChangeControl", control);

        currentControl = control;
        SaveProgress();

        UIManager.instance.HideControlMenu();
        ShowMenu();
    }


    public void GameEnd(int score, int kill)
    {
        bool showInterstitial = false;
        // A nickname of "Showinterstitial" puts nextInterstitialTime in the past so the check
        // below passes at once.
        if (savedNickname == "Showinterstitial")
        {
            nextInterstitialTime = Time.time - 1;
        }

        if (nextInterstitialTime > 0 && nextInterstitialTime < Time.time && AdManager.instance.HasIntersitialReady())
        {
            showInterstitial = true;
            // The coroutine is started before the ad is shown; GameEndProcess then runs one second
            // later.
            StartCoroutine(WaitForInterstitial(score, kill));

            AdManager.instance.showInterstitial();
        }
        else
        {
            GameEndProcess(score, kill);
        }

         // manage next interstitial time
        if (nextInterstitialTime <= 0 || nextInterstitialTime < Time.time)
        {
            if (showInterstitial || nextInterstitialTime <= 0)
            {
                int nextTimeSeconds = 60;

                nextInterstitialTime = Time.time + nextTimeSeconds;
            }
        }
    }

    // it may help to wait before showing menu again after interstitial closing
    IEnumerator WaitForInterstitial(int score, int kill)
    {
        yield return new WaitForSeconds(1);
        GameEndProcess(score, kill);
    }

    /// <summary>
    /// Records the finished game, updates bests, logs analytics, saves and shows the menu.
    /// </summary>
    public void GameEndProcess(int score, int kill)
    {
        // reset camera zoom
        Camera.main.DOOrthoSize(15, 0.5f);

        lastScore = score;
        lastKill = kill;

        // Example: score 2100, best 1500, 40 by 50 grid: max gives 2100, min with 2000 cells gives
        // 2000.
        bestScore = Mathf.Min(Mathf.Max(score, bestScore), CellManager.instance.hCells * CellManager.instance.vCells);
        bestKill  = Mathf.Max(kill, bestKill);

		AnalyticsManager.LogProgression (GameAnalyticsSDK.GAProgressionStatus.Complete, "GameEnd", "GameEnd", "GameEnd", score);

		chronoEnd = Time.time;
		float chrono = chronoEnd - chronoStart;

        // for charts stats
		nbParties++;
        AnalyticsManager.LogGamePlayed(score, nbParties, chrono);

        // Per-game events named "End Game N" are sent only for the first 20 games.
        if (nbParties <= 20)
        {
            Debug.Log("End game " + nbParties);
            AnalyticsManager.LogCustomEvent("End Game " + nbParties, score);
        }

        // for tenjin ROI
        if (nbParties == 1 || nbParties == 10 || nbParties == 20 || nbParties == 50 || nbParties == 100 || nbParties == 500 || nbParties == 1000)
        {
            AnalyticsManager.LogNbPartiesTenjin(nbParties);
        }

		SaveProgress ();
        ShowMenu();
    }

    /// <summary>
    /// Writes every saved field on each call, replacing the whole playerInfo.dat file with JSON.
    /// </summary>
    public void SaveProgress()
    {
        Save save = new Save();

        save.lastKill = lastKill;
        save.lastScore = lastScore;

        save.bestKill = bestKill;
        save.bestScore = bestScore;

		save.nickname = savedNickname;

        save.currentControl = currentControl;
        save.emote = currentEmote;

        save.hasSeenTuto = hasSeenTuto;
        save.nbParties = nbParties;

        save.extralife = extralife;

        string destination = Application.persistentDataPath + "/playerInfo.dat";
        File.WriteAllText(destination, JsonUtility.ToJson(save));
    }

    public void LoadProgress()
    {
        // With no file, every field keeps its current value.
        if (File.Exists(Application.persistentDataPath + "/playerInfo.dat"))
        {
            Save save = null;
            try
            {
                save = JsonUtility.FromJson<Save>(File.ReadAllText(Application.persistentDataPath + "/playerInfo.dat"));
            }
            catch (Exception)
            {
                save = null;
            }

            // A read or parse failure, or a null result, also leaves every field unchanged.
            if (save == null)
            {
                return;
            }
            
            lastKill = save.lastKill;
            lastScore = save.lastScore;
			bestKill = save.bestKill;
			bestScore = save.bestScore;

			savedNickname = save.nickname;
            currentControl = save.currentControl;
            currentEmote = save.emote;

            hasSeenTuto = save.hasSeenTuto;
            nbParties   = save.nbParties;

            extralife = save.extralife;
        }
    }

    public void ShowTuto()
    {
        // Loads the scene at build index 1.
        SceneManager.LoadScene(1);
    }

    public void ShowLeaderboard()
    {
		SceneManager.LoadScene("Scenes/Leaderboard");
    }
}
