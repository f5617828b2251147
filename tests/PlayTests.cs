/*
 * Plays real rounds through Game, Host and Engine: spawning and nicknames, steering by keys and
 * swipes, trail capture and the camera, death and its save, kills of bots, bot behaviour, and the
 * ranking panel. Most tests call Game.Bots(0) to clear the field, then drive the player with key
 * presses between Game.HeadFor waypoints, which are offsets from the start cell Game.Start
 * returns. Game.RunUntil advances frames until a condition holds, and the optional second value
 * bounds how long it may run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    [Fact]
    public void StartGameSpawnsThePlayerOnAThreeByThreeBaseWithTheTypedNickname()
    {
        Game.Launch(Game.Seen);
        Game.Play("Ann");
        Player player = Game.Player;
        Assert.Equal("Ann", player.name);
        Assert.Equal("Ann", player.pseudo.GetComponent<TextMesh>().text);
        // The player starts on a 3 by 3 base of 9 cells.
        Assert.Equal(9, player.ownedCells.Count);
        Assert.All(player.ownedCells, c => Assert.Equal(player.playerId, c.owner));
        Assert.Null(Game.Ui("Menu"));
        Assert.NotNull(Game.Ui("Scores"));

        Game.Launch(Game.Seen);
        Game.Play("");
        // An empty nickname becomes Guest_ followed by 3 or 4 digits.
        Assert.Matches("^Guest_[0-9]{3,4}$", Game.Player.name);
    }

    [Fact]
    public void KeysSpaceAndSwipesSteerThePlayer()
    {
        Game.Launch(Game.Seen);
        Game.Play("Ann");
        Player player = Game.Player;
        Host.Execute("key RightArrow");
        Engine.Frame();
        Assert.Equal(Common.DIRECTION_RIGHT, player.currentDirection);
        Host.Execute("key Space");
        Engine.Frame();
        Assert.Equal(Common.DIRECTION_STOP, player.currentDirection);
        Engine.Run(1f);
        Vector3 stopped = player.transform.position;
        Engine.Run(1f);
        Assert.True(stopped == player.transform.position);
        Host.Execute("key Space");
        Engine.Frame();
        // Space toggles stop, and resuming heads up rather than back to the right.
        Assert.Equal(Common.DIRECTION_TOP, player.currentDirection);

        Host.Execute("swipe 0 -100");
        // While heading up, a downward swipe is ignored, a swipe whose larger part is horizontal
        // turns left, and the short swipe of (10, 5) is ignored.
        Assert.Equal(Common.DIRECTION_TOP, player.currentDirection);
        Host.Execute("swipe -100 20");
        Assert.Equal(Common.DIRECTION_LEFT, player.currentDirection);
        Host.Execute("swipe 10 5");
        Assert.Equal(Common.DIRECTION_LEFT, player.currentDirection);
        Host.Execute("swipe 30 -100");
        Assert.Equal(Common.DIRECTION_DOWN, player.currentDirection);

        Host.Execute("click GameManager.ChangeControl 1");
        Host.Execute("swipe 100 0");
        // Once the pad control is chosen, swipes no longer steer.
        Assert.Equal(Common.DIRECTION_DOWN, player.currentDirection);
    }

    [Fact]
    public void ATrailBackHomeCapturesItselfAndTheRegionItClosesAndTheCameraZooms()
    {
        Game.Launch(Game.Seen);
        Game.Play("Ann");
        Game.Bots(0);
        Player player = Game.Player;
        CellCoord s = Game.Start();
        Game.HeadFor(0, 3, s);
        Host.Execute("key RightArrow");
        Game.HeadFor(3, 3, s);
        Host.Execute("key DownArrow");
        Game.HeadFor(3, 1, s);
        Host.Execute("key LeftArrow");
        Game.HeadFor(1, 1, s);
        Game.RunUntil(() => player.tailGoList.Count == 0);
        Engine.Run(0.6f);

        // The base of 9, the 8 trail cells and the 2 enclosed cells give 19, and the score equals
        // that count.
        Assert.Equal(9 + 8 + 2, player.ownedCells.Count);
        Assert.Equal(player.ownedCells.Count, player.score);
        foreach (var (dx, dy) in new[] { (1, 2), (2, 2), (3, 3), (2, 1) })
        {
            Cell cell = CellManager.instance.GetCell((s.y + dy) * CellManager.instance.vCells + s.x + dx);
            Assert.True(cell.captured && cell.owner == player.playerId);
        }
        // After the capture the camera's orthographic size has changed to 9.
        Assert.Equal(9f, Camera.main.orthographicSize);
        Assert.StartsWith("1- 1.18% Ann", Game.Ui("PlayerSlot").GetComponentsInChildren<UnityEngine.UI.Text>()[0].text);
    }

    [Fact]
    public void LeavingTheGridEndsTheGameWithItsLandCountedAndSaved()
    {
        Game.Launch(Game.Seen);
        Game.Play("Ann");
        Game.Bots(0);
        Game.Die();

        Save save = Game.Saved;
        // Only the 9 base cells count after leaving the grid, and the menu shows them as 9 / 1600
        // = 00.56%. The analytics line carries the same score and game number.
        Assert.Equal(9, save.lastScore);
        Assert.Equal(9, save.bestScore);
        Assert.Equal(1, save.nbParties);
        Assert.Equal("Ann", save.nickname);
        Assert.NotNull(Game.Ui("Menu"));
        Assert.Equal("00.56%", Game.Ui("HighScoreText").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Contains("Mixpanel Track Game played {Score: 9, Game number: 1", Game.Output.ToString());
    }

    [Fact]
    public void RunningIntoOwnTrailKillsWithoutAKill()
    {
        Game.Launch(Game.Seen);
        Game.Play("Ann");
        Game.Bots(0);
        Player player = Game.Player;
        CellCoord s = Game.Start();
        Game.HeadFor(0, 4, s);
        Host.Execute("key RightArrow");
        Game.HeadFor(2, 4, s);
        Host.Execute("key DownArrow");
        Game.HeadFor(2, 2, s);
        Host.Execute("key LeftArrow");
        // The route turns back across its own trail, and dying on one's own trail adds no kill.
        Game.RunUntil(() => player.died);
        Assert.Equal(0, player.kill);
    }

    [Fact]
    public void RunningIntoABotsTrailBurnsItKillsTheBotAndCountsAKill()
    {
        Game.Launch(Game.Seen);
        Game.Play("Ann");
        Player player = Game.Player;
        // The player is stopped so it can't move before the bot's trail is in place.
        Host.Execute("key Space");
        Engine.Frame();
        Game.Bots(1);
        Player bot = null;
        Game.RunUntil(() => (bot = GameManager.instance.GetPlayers().FirstOrDefault(p => !p.isPlayer && p.tailGoList.Count >= 2)) != null);
        Cell ahead = CellManager.instance.GetNextCell(Common.DIRECTION_TOP, player.currentCellId);
        // The cell straight above gets the bot's id, so resuming up runs into what counts as the
        // bot's trail.
        ahead.playerId = bot.playerId;
        Host.Execute("key Space");
        Game.RunUntil(() => player.kill == 1);
        Host.Execute("key Space");
        // bot == null uses Unity's destroyed-object check, so it turns true once the bot is
        // destroyed.
        Game.RunUntil(() => bot == null, 3f);
        Assert.False(player.died);
        Assert.DoesNotContain(bot, GameManager.instance.GetPlayers());
        int started = CellManager.instance.nbJoueur;
        Engine.Run(0.5f);
        // Within half a second nbJoueur rises by one again after the bot's removal.
        Assert.Equal(started + 1, CellManager.instance.nbJoueur);
    }

    [Fact]
    public void BotsSpawnOnBasesGoOutAndCapture()
    {
        Game.Launch(Game.Seen);
        Engine.Frame();
        // At least 20 bots are spawned before the player's game starts.
        Assert.True(GameManager.instance.GetPlayers().Count >= 20);
        Game.Play("Ann");
        Host.Execute("key Space");
        Engine.Frame();
        Assert.All(GameManager.instance.GetPlayers(), p => Assert.Equal(9, p.ownedCells.Count));
        Game.RunUntil(() => GameManager.instance.GetPlayers().Any(p => !p.isPlayer && p.ownedCells.Count > 9), 30f);
    }

    [Fact]
    public void TheRankingShowsTheTopFiveTheLeadersCrownAndThePlayersSlot()
    {
        Game.Launch(Game.Seen);
        Game.Play("Ann");
        Host.Execute("key Space");
        Engine.Run(3f);
        GameManager.instance.UpdateScore();
        var players = GameManager.instance.GetPlayers();
        for (int i = 0; i < 5; i++)
        {
            // A slot with no active Text gives null, because GetComponentsInChildren skips
            // inactive children by default. For the player's own rank the line is read from
            // PlayerSlot instead.
            string text = GameManager.instance.playersScoreSlot[i].GetComponentsInChildren<UnityEngine.UI.Text>().FirstOrDefault()?.text
                ?? Game.Ui("PlayerSlot").GetComponentsInChildren<UnityEngine.UI.Text>()[0].text;
            Assert.Equal((i + 1) + "- " + GameManager.ScoreIntToPercent(players[i].score) + "% " + players[i].name, text);
        }
        Assert.True(players[0].crown.activeSelf);
        // Only the top-ranked player wears the crown.
        Assert.All(players.Skip(1), p => Assert.False(p.crown.activeSelf));
        string slot = Game.Ui("PlayerSlot").GetComponentsInChildren<UnityEngine.UI.Text>()[0].text;
        Assert.EndsWith("- " + GameManager.ScoreIntToPercent(Game.Player.score) + "% Ann", slot);
        // The rank is the number before the first '-', minus one, as a 0-based index.
        int rank = int.Parse(slot.Substring(0, slot.IndexOf('-'))) - 1;
        for (int i = 0; i < 5; i++)
        {
            // Only the top-five slot at the player's own rank is hidden; all the others stay
            // active.
            Assert.Equal(i != rank, GameManager.instance.playersScoreSlot[i].activeSelf);
        }
    }
}
