using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AroundTests
{
    /// <summary>
    /// Regex.Escape makes the text match literally, so dots or brackets in an ad unit or event name
    /// are not read as pattern syntax; matches are counted without overlap.
    /// </summary>
    static int Count(string text)
    {
        return Regex.Matches(Game.Output.ToString(), Regex.Escape(text)).Count;
    }

    [Fact]
    public void TheExtraLifeOfferAndItsVideoGrantTheLifeAndSpawnThePlayer()
    {
        Game.Launch("{\"nickname\":\"Showvideo\"}");
        Host.Execute("click TutoManager.Play");
        Engine.Run(1.5f);
        Host.Execute("click GameManager.StartGame");
        Assert.NotNull(Game.Ui("ExtraLifePopup"));
        // The player must not exist while the extra-life offer is up; the video click below is
        // what grants the life and spawns it.
        Assert.Null(Game.Player);

        Host.Execute("click AdManager.ShowRewardedVideo");
        // 0.1 seconds at a 1/60 step is FloorToInt(6 + 0.5) = 6 frames, enough for the video
        // callback to land.
        Engine.Run(0.1f);
        Assert.Equal(1, Count("onRewardedVideoSucceed"));
        Assert.True(Game.Saved.extralife);
        Assert.Null(Game.Ui("ExtraLifeBackground"));
        Assert.NotNull(Game.Player);
        Assert.NotNull(Game.Ui("Heart"));
    }

    [Fact]
    public void DeathWithALifeShowsGameOverAndRespawnPlayerUsesTheLife()
    {
        Game.Launch("{\"hasSeenTuto\":true,\"extralife\":true}");
        Game.Play("Ann");
        Game.Bots(0);
        CellCoord start = Game.Start();
        Player player = Game.RunDownToDeath();
        Engine.Run(2f);
        // Two seconds after death the GameOver panel sits on screen at x 0, and the dead player
        // still holds the nine cells it started with.
        Assert.Equal(Vector3.one, Game.Ui("GameOver").transform.localScale);
        Assert.Equal(0f, Game.Ui("GameOver").transform.position.x);
        Assert.Equal(9, player.ownedCells.Count);

        Host.Execute("click GameManager.RespawnPlayer");
        // Checked with no frame run, so the respawn click moves the panel off to -700 at once.
        Assert.Equal(-700f, Game.Ui("GameOver").transform.position.x);
        Engine.Run(1.1f);
        Assert.False(player.died);
        Assert.False(Game.Saved.extralife);
        Assert.Null(Game.Ui("Heart"));
        CellCoord at = CellManager.instance.ConvertIDToCellCoord(player.currentCellId);
        // Only the column is compared: the revived player is expected back in the starting column.
        Assert.Equal(start.x, at.x);
    }

    [Fact]
    public void ReturnToHomeEndsTheGameWithTheLandCounted()
    {
        Game.Launch("{\"hasSeenTuto\":true,\"extralife\":true}");
        Game.Play("Ann");
        Game.Bots(0);
        Player player = Game.RunDownToDeath();
        Engine.Run(2f);
        Host.Execute("click GameManager.ReturnToHome");
        Engine.Run(1.5f);
        Assert.Null(Game.Player);
        // The stored score equals the nine owned cells counted at death.
        Assert.Equal(9, Game.Saved.lastScore);
        Assert.NotNull(Game.Ui("Menu"));
    }

    [Fact]
    public void RetryModeRespawnsAtOnceAndShowsTheHomeVideoButton()
    {
        Game.Launch("{\"hasSeenTuto\":true,\"extralife\":true,\"nbParties\":7}");
        // The mode is set before ShowMenu so the menu is built with it and shows the heart instead
        // of the home video button.
        GameManager.instance.rewardedVideoMode = Common.RewardedVideoMode.RETRY;
        Host.Execute("click GameManager.ShowMenu");
        Assert.NotNull(Game.Ui("HeartMenu"));
        Assert.Null(Game.Ui("RewardedVideoHomeButton"));

        Game.Play("Ann");
        Game.Bots(0);
        Player player = Game.RunDownToDeath();
        // In RETRY mode the revive comes without any click, within three seconds, and spends the
        // life.
        Game.RunUntil(() => !player.died, 3f);
        Assert.False(GameManager.instance.extralife);
        Assert.Equal(-700f, Game.Ui("GameOver").transform.position.x);

        // A second death with no life left is what brings up the home video button and its halo.
        Game.Die();
        Assert.NotNull(Game.Ui("RewardedVideoHomeButton"));
        Assert.NotNull(Game.Ui("RewardedVideoHomeHalo"));
    }

    [Fact]
    public void AnInterstitialShowsAtAGamesEndAtMostEverySixtySeconds()
    {
        Game.Launch(Game.Seen);
        Game.Play("Showinterstitial");
        Game.Bots(0);
        Game.Die();
        Assert.Equal(1, Count("interstitial YOUR_INTERSTITIAL_AD_UNIT_ID shown"));
        Assert.Equal(1, Count("design event InterstitialDismissed"));
        Assert.Equal(1, Game.Saved.nbParties);

        Game.Play("Ann");
        Engine.Run(2.5f);
        // Waiting 2.5 seconds lets the interstitial load again, so the second death finds one
        // ready; the count staying at 1 shows the interval still holds it back.
        Assert.Single(AdManager.instance.interstitialAdUnitsLoaded);
        Game.Die();
        Assert.Equal(1, Count("interstitial YOUR_INTERSTITIAL_AD_UNIT_ID shown"));
        Assert.Equal(2, Game.Saved.nbParties);
    }

    [Fact]
    public void AdsAreRequestedAtStartAndFetchedAgainAfterAShow()
    {
        Game.Launch(Game.Seen);
        Assert.Equal(new[] { "YOUR_REWARDED_AD_UNIT_ID" }, AdManager.instance.rewardedVideoAdUnitsLoaded);
        Assert.Equal(new[] { "YOUR_INTERSTITIAL_AD_UNIT_ID" }, AdManager.instance.interstitialAdUnitsLoaded);

        Host.Execute("type Ann");
        Host.Execute("click AdManager.ShowRewardedVideo");
        // Showing consumes the loaded unit, so the next show finds none and logs NoVideoFound
        // until a refetch after 2.5 seconds.
        Assert.Empty(AdManager.instance.rewardedVideoAdUnitsLoaded);
        Host.Execute("click AdManager.ShowRewardedVideo");
        Assert.Equal(1, Count("design event NoVideoFound"));
        Engine.Run(2.5f);
        Assert.Single(AdManager.instance.rewardedVideoAdUnitsLoaded);
    }

    [Fact]
    public void TenjinConnectsAtStartAndAgainOnResume()
    {
        Game.Launch(Game.Seen);
        Assert.Equal(1, Count("Tenjin Connect"));
        Host.Execute("pause");
        // Pausing alone does not connect again; only resume adds the second Connect.
        Assert.Equal(1, Count("Tenjin Connect"));
        Host.Execute("resume");
        Assert.Equal(2, Count("Tenjin Connect"));
    }

    [Fact]
    public void ThePlayersDeathExportsTheScoreLog()
    {
        Game.Launch(Game.Seen);
        Game.Play("Ann");
        int id = Game.Player.playerId;
        Game.Bots(0);
        Game.Die();
        string[] lines = File.ReadAllLines(Path.Combine(Engine.dataPath, "scoreLog.csv"));
        // Both rows carry this player's id and the nine-cell score, one per the numbered field.
        Assert.Contains(id + ";1;9", lines);
        Assert.Contains(id + ";2;9", lines);
    }

    [Fact]
    public void APlayerWithAnAvatarUsesItsArt()
    {
        Game.Launch(Game.Seen);
        // The avatar is set on the bot prefab's Player before StartGame, and the spawned player is
        // then expected to use robot art; one frame is run so Start has created the born animation
        // as the last child.
        GameManager.instance.botPrefab.GetComponent<Player>().avatar = "Robot";
        Host.Execute("click GameManager.StartGame");
        Engine.Frame();
        Player player = Game.Player;
        Assert.Equal("RobotBornAnimation(Clone)", player.transform.GetChild(player.transform.childCount - 1).gameObject.name);
        Assert.Equal("robot", player.GetComponent<Animator>().runtimeAnimatorController.name);
        Game.Bots(0);
        Engine.Run(1f);
        // Turning right makes the tail lay a corner piece, so both straight and turn sprites
        // appear.
        Host.Execute("key RightArrow");
        Engine.Run(0.5f);
        var sprites = player.tailGoList.Select(t => t.GetComponent<SpriteRenderer>().sprite.name).ToList();
        Assert.Contains("robot tail", sprites);
        Assert.Contains("robot tail turn", sprites);
    }

    [Fact]
    public void MenuArtPulsesAndTheBackgroundGetsItsColours()
    {
        Game.Launch(Game.Seen);
        Transform menuPlayer = Game.Ui("MenuPlayer").transform;
        Transform button = Game.Ui("PlayButton").transform;
        // The loop waits for the exact peak scale of the pulse; the button is then compared to two
        // decimal places only.
        Game.RunUntil(() => menuPlayer.localScale.x == 2.1f && menuPlayer.localScale.y == 1.05f, 2f);
        Assert.Equal(1.05f, button.localScale.x, 2);
        Game.RunUntil(() => menuPlayer.localScale.x == 2f && button.localScale.y == 1f, 2f);

        Color[] colors = GameObject.Find("Background").GetComponent<MeshFilter>().mesh.colors;
        Assert.Equal(4, colors.Length);
        Assert.Equal(new Color(1f, 251f / 255f, 219f / 255f), colors[0]);
        Assert.Equal(new Color(171f / 255f, 248f / 255f, 227f / 255f), colors[1]);
        // The background mesh has four vertex colours and its first and third corners share a
        // colour.
        Assert.Equal(colors[0], colors[2]);
    }
}
