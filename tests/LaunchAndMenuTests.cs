/*
 * Runs whole launches through Game, Host and Engine to check what comes before a round: the
 * tutorial or the menu depending on the save, the language taken from the system UI culture, menu
 * texts read from the save, the save round trip, and the control, skin and leaderboard buttons.
 * Each test starts from Game.Launch with a save given as JSON or as Game.Seen. Host.Execute feeds
 * in swipes and clicks buttons by name, and Engine.Run lets frames and page slides play out before
 * the UI is read.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class LaunchAndMenuTests
{
    [Fact]
    public void FirstLaunchShowsTheTutorialAndLaterOnesTheMenuInTheSystemLanguage()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        // The culture is restored in finally blocks so that a failed assertion doesn't leave later
        // tests in French or Japanese.
        CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
        try
        {
            // With no save the tutorial runs and no GameManager exists yet.
            Game.Launch();
            Assert.NotNull(Game.Find<TutoManager>());
            Assert.Null(Game.Find<GameManager>());
            Assert.Equal("French", Lean.LeanLocalization.CurrentLanguage);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }

        // A culture with no matching language falls back to English.
        CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
        try
        {
            Game.Launch(Game.Seen);
            Assert.NotNull(Game.Ui("Menu"));
            Assert.Null(Game.Find<TutoManager>());
            Assert.Equal("English", Lean.LeanLocalization.CurrentLanguage);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void TutorialPagesTurnBySwipesAndButtonsAndPlayReturnsToTheGame()
    {
        Game.Launch();
        // A mostly leftward swipe turns to page 2, and the page strip slides by 900 per page.
        Host.Execute("swipe -100 10");
        Engine.Run(0.5f);
        Assert.Equal(-900f, Game.Ui("Pages").transform.localPosition.x);
        Assert.Equal("2/3", Game.Ui("PageText").GetComponent<UnityEngine.UI.Text>().text);
        // A vertical swipe and the short swipe of 15 both leave the strip at -900.
        Host.Execute("swipe 10 -100");
        Host.Execute("swipe 15 0");
        Engine.Run(0.5f);
        Assert.Equal(-900f, Game.Ui("Pages").transform.localPosition.x);

        Host.Execute("click TutoManager.Next");
        // Two Next clicks from page 2 end on page 3 at -1800, so Next does nothing on the last
        // page, which shows the Play button.
        Host.Execute("click TutoManager.Next");
        Engine.Run(0.5f);
        Assert.Equal(-1800f, Game.Ui("Pages").transform.localPosition.x);
        Assert.NotNull(Game.Ui("Play"));
        Host.Execute("click TutoManager.Previous");
        Engine.Run(0.5f);
        Assert.Equal(-900f, Game.Ui("Pages").transform.localPosition.x);

        Host.Execute("click TutoManager.Next");
        // Play records hasSeenTuto in the save and opens the menu.
        Host.Execute("click TutoManager.Play");
        Engine.Run(0.5f);
        Assert.NotNull(Game.Ui("Menu"));
        Assert.True(Game.Saved.hasSeenTuto);
    }

    [Fact]
    public void MenuShowsNicknameAndBestScoreAsAPercentOfTheMapWithItsBar()
    {
        // A best of 400 shows as 25.00%, a quarter of the 1600-cell map, and the bar is that
        // fraction of the full 228.7 width, about 57.18.
        Game.Launch("{\"hasSeenTuto\":true,\"nickname\":\"Ann\",\"bestScore\":400}");
        Engine.Run(1.5f);
        Assert.Equal("Ann", Game.Ui("NicknameText").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("25.00%", Game.Ui("HighScoreText").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(228.7f * 0.25f, ((RectTransform) Game.Ui("HighScoreBar").transform).sizeDelta.x, 3);

        Game.Launch("{\"hasSeenTuto\":true,\"bestScore\":80}");
        // 80 gives 5%, padded to two integer digits. The text is already set at launch, so no
        // frames are run first.
        Assert.Equal("05.00%", Game.Ui("HighScoreText").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void SaveRoundTripsAndACorruptFileLeavesTheDefaults()
    {
        Game.Launch("{\"hasSeenTuto\":true,\"nickname\":\"Bo\",\"lastScore\":5,\"bestScore\":30,\"lastKill\":1,\"bestKill\":4,\"currentControl\":2,\"emote\":3,\"nbParties\":6,\"extralife\":true}");
        // SaveProgress writes the save, and all ten fields read back unchanged.
        GameManager.instance.SaveProgress();
        Save save = Game.Saved;
        Assert.Equal(("Bo", 5, 30, 1, 4), (save.nickname, save.lastScore, save.bestScore, save.lastKill, save.bestKill));
        Assert.Equal((2, 3, true, 6, true), (save.currentControl, save.emote, save.hasSeenTuto, save.nbParties, save.extralife));

        // Unparseable JSON leaves the default save, so hasSeenTuto is false and the tutorial
        // shows, with no exception in the output.
        Game.Launch("{not json");
        Assert.NotNull(Game.Find<TutoManager>());
        Assert.DoesNotContain("Exception", Game.Output.ToString());
    }

    [Fact]
    public void ControlChoiceIsShownSavedAndUsedInTheNextGame()
    {
        Game.Launch(Game.Seen);
        Host.Execute("click GameManager.ShowControlMenu");
        // Swipe is the default control.
        Assert.Equal("swipe on", Game.Ui("Swipe").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Host.Execute("click GameManager.ChangeControl 1");
        Assert.Equal(1, Game.Saved.currentControl);
        Assert.NotNull(Game.Ui("Menu"));

        // Relaunching from the file on disk proves the choice was stored. Control 1 lights
        // PadRight, turns swipe off, and puts only the right-hand pad in the game.
        Game.Launch(File.ReadAllText(Game.SavePath));
        Host.Execute("click GameManager.ShowControlMenu");
        Assert.Equal("pad right on", Game.Ui("PadRight").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal("swipe off", Game.Ui("Swipe").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Host.Execute("click GameManager.ChangeControl 1");
        Game.Play("Ann");
        Assert.NotNull(Game.Ui("ControlRight"));
        Assert.Null(Game.Ui("ControlLeft"));
    }

    [Fact]
    public void SkinChoiceIsSavedAndGivenToThePlayer()
    {
        Game.Launch(Game.Seen);
        Host.Execute("click GameManager.ShowSkinMenu");
        Assert.NotNull(Game.Ui("SkinMenu"));
        // Picking a skin closes the skin menu and stores its index as emote.
        Host.Execute("click GameManager.ChangeSkin 2");
        Assert.Null(Game.Ui("SkinMenu"));
        Assert.Equal(2, Game.Saved.emote);

        Game.Launch(File.ReadAllText(Game.SavePath));
        Game.Play("Ann");
        Assert.Equal(2, Game.Player.currentEmote);
    }

    [Fact]
    public void LeaderboardSceneIsAskedForByNameAndReportedMissing()
    {
        Game.Launch(Game.Seen);
        GameManager manager = GameManager.instance;
        Host.Execute("click GameManager.ShowLeaderboard");
        Engine.Run(0.1f);
        Assert.Contains("Scenes/Leaderboard", Game.Output.ToString());
        // Unity's == is used so that a destroyed manager would also fail; the leaderboard scene is
        // only requested by name, and the current scene stays.
        Assert.True(manager == Game.Find<GameManager>());
    }
}
