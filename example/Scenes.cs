// The host's part of the start: scene 0 (the game) and scene 1 (the tutorial) as the Unity editor
// holds them, every inspector field wired. The art is blank placeholders.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        // Maps scene index 0 to BuildGame and index 1 to BuildTutorial in Engine.scenes.
        Engine.scenes[0] = BuildGame;
        Engine.scenes[1] = BuildTutorial;
    }

    /// <summary>
    /// Makes a UI object with a RectTransform and parents it with worldPositionStays false, so x
    /// and y are local to the parent. Activation is set last, so an object created inactive still
    /// exists and can be wired into fields.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float x = 0f, float y = 0f, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A UI object carrying a Text that starts with the given string. Through the shared helper,
    /// the x and y are local to the parent.
    /// </summary>
    static Text Label(string name, Transform parent, string text, float x = 0f, float y = 0f)
    {
        Text label = Ui(name, parent, x, y).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A plain (non-UI) child holding a SpriteRenderer whose blank sprite is named after the
    /// object. The child is inactive when active is false.
    /// </summary>
    static GameObject Sprite(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A score slot at local x 250 with two Image bars and an empty points label, all wired into
    /// the ScoreSlot's fields.
    /// </summary>
    static ScoreSlot Slot(string name, Transform parent, float y)
    {
        GameObject go = Ui(name, parent, 250f, y);
        ScoreSlot slot = go.AddComponent<ScoreSlot>();
        slot.image = Ui("Bar", go.transform).AddComponent<Image>();
        slot.image2 = Ui("Bar2", go.transform).AddComponent<Image>();
        slot.points = Label("Points", go.transform, "");
        return slot;
    }

    static void BuildGame()
    {
        // Prefabs
        GameObject trail = Engine.Prefab("Trail");
        trail.AddComponent<SpriteRenderer>();
        // The same trail prefab is later used both for straight and turning tails and as the
        // GameManager's trail prefab.
        trail.AddComponent<Trail>();

        GameObject tile = Engine.Prefab("Tile");
        tile.AddComponent<SpriteRenderer>();
        Tile tileScript = tile.AddComponent<Tile>();
        // The tile's shadow and texture children start inactive.
        tileScript.shadow = Sprite("Shadow", tile.transform, false);
        tileScript.texture = Sprite("Texture", tile.transform, false);

        GameObject born = Engine.Prefab("BornAnimation");
        born.AddComponent<SpriteRenderer>();
        GameObject extraLifeAnim = Engine.Prefab("ExtraLifeAnim");
        extraLifeAnim.AddComponent<Animator>();

        GameObject bot = Engine.Prefab("Bot");
        bot.AddComponent<SpriteRenderer>();
        // The bot prefab carries Player and IA together. Speed 5 and the prefab and sprite links
        // below are what each spawned bot copies.
        Player player = bot.AddComponent<Player>();
        bot.AddComponent<IA>();
        player.speed = 5f;
        player.tailPrefab = trail;
        // Both tail prefab fields point to the one trail prefab; only the sprites differ.
        player.tailTurnPrefab = trail;
        player.tailSprite = new Sprite { name = "tail" };
        player.turnTail = new Sprite { name = "turnTail" };
        player.bornAnimationPrefab = born;
        player.ExtraLifeAnim = extraLifeAnim;
        player.pseudo = new GameObject("Pseudo");
        player.pseudo.transform.SetParent(bot.transform, false);
        player.pseudo.AddComponent<TextMesh>();
        player.pseudo.AddComponent<MeshRenderer>();
        // The crown child starts inactive.
        player.crown = Sprite("Crown", bot.transform, false);

        // The scene, in the order that the scripts' Start methods rely on.
        GameObject cameraGo = new GameObject("Main Camera");
        cameraGo.transform.position = new Vector3(20f, 20f, -10f);
        cameraGo.AddComponent<Camera>().orthographicSize = 15f;
        cameraGo.AddComponent<FollowPlayer>();
        CameraVignettage vignettage = cameraGo.AddComponent<CameraVignettage>();
        // The vignette is a sprite child of the camera, so it moves with it.
        vignettage.vignette = Sprite("Vignette", cameraGo.transform);

        GameObject background = new GameObject("Background");
        background.AddComponent<MeshFilter>();
        background.AddComponent<Background>();

        GameObject grid = new GameObject("Grid");
        CellManager cellManager = grid.AddComponent<CellManager>();
        // Tiles for the grid come from the tile prefab wired above.
        cellManager.tilePrefab = tile;

        GameObject colors = new GameObject("ColorManager");
        ColorManager colorManager = colors.AddComponent<ColorManager>();
        // Eight colours. Each index adds a colour, a player sprite and an explosion prefab at the
        // same position in three lists, so the lists stay the same length and aligned by index.
        string[] palette = { "#FF6666", "#66CC66", "#6699FF", "#FFCC33", "#CC66FF", "#33CCCC", "#FF9933", "#999999" };
        foreach (string hex in palette)
        {
            Color c;
            // The result is not checked. Every entry is '#' plus six hex digits, which the parser
            // accepts, with alpha then set to 1.
            ColorUtility.TryParseHtmlString(hex, out c);
            colorManager.colors.Add(c);
            colorManager.playerSprites.Add(new Sprite { name = "player " + hex });
            GameObject explosion = Engine.Prefab("Explosion " + hex);
            explosion.AddComponent<SpriteRenderer>();
            colorManager.explosions.Add(explosion);
        }

        GameObject avatars = new GameObject("AvatarController");
        AvatarController avatarController = avatars.AddComponent<AvatarController>();
        GameObject robot = Engine.Prefab("Robot");
        Avatar avatar = robot.AddComponent<Avatar>();
        avatar.tail = new Sprite { name = "robot tail" };
        avatar.tailTurn = new Sprite { name = "robot tail turn" };
        avatar.zone = new Sprite { name = "robot zone" };
        avatar.bordure = new Sprite { name = "robot bordure" };
        avatar.bornAnimation = Engine.Prefab("RobotBornAnimation");
        avatar.bornAnimation.AddComponent<SpriteRenderer>();
        robot.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "robot" };
        // The avatars and names lists are filled in step, so the robot is index 0 in both.
        avatarController.avatars.Add(robot);
        avatarController.names.Add("Robot");

        new GameObject("BotContainer");
        new GameObject("TailContainer");

        // The canvas
        Transform canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        UIManager ui = canvas.gameObject.AddComponent<UIManager>();

        // The score panel starts inactive, and every slot inside it is hidden with it.
        GameObject scores = Ui("Scores", canvas, 0f, 0f, false);
        List<GameObject> slots = new List<GameObject>();
        for (int i = 0; i < 5; i++)
        {
            // The five rank slots sit at local y 600 - 30 * i: 600, 570, 540, 510 and 480.
            slots.Add(Slot("Slot" + (i + 1), scores.transform, 600f - 30f * i).gameObject);
        }
        // The player's slot sits at 440, below the fifth rank slot.
        ScoreSlot playerSlot = Slot("PlayerSlot", scores.transform, 440f);
        ScoreSlot highScore = Slot("HighScore", scores.transform, -600f);
        ScoreSlot scoreOverHighScore = Slot("ScoreOverHighScore", scores.transform, -570f);
        // Slot creates objects active, so these two are switched off only after they are built.
        highScore.gameObject.SetActive(false);
        scoreOverHighScore.gameObject.SetActive(false);
        ui.scoreObject = scores;
        ui.heart = Ui("Heart", scores.transform, -300f, 600f, false);
        ui.heart.AddComponent<Animator>();

        ui.controlLeft = Ui("ControlLeft", canvas, -250f, -500f, false);
        ui.controlRight = Ui("ControlRight", canvas, 250f, -500f, false);

        ui.menu = Ui("Menu", canvas);
        Text nicknameText = Label("NicknameText", ui.menu.transform, "", 0f, 200f);
        InputField nickname = Ui("Nickname", ui.menu.transform, 0f, 200f).AddComponent<InputField>();
        // The field's text lives in the separate NicknameText label, so a typed nickname shows up
        // as that label's text.
        nickname.textComponent = nicknameText;
        // The cast holds because Ui always adds a RectTransform. Width starts at 0, so Host.Show
        // prints no width until something sets it.
        ui.highScoreBar = (RectTransform) Ui("HighScoreBar", ui.menu.transform, -114f, 100f).transform;
        ui.highScoreBar.sizeDelta = new Vector2(0f, 20f);
        ui.highScoreText = Label("HighScoreText", ui.menu.transform, "", 0f, 100f);
        ui.heartMenu = Ui("HeartMenu", ui.menu.transform, -200f, 300f, false);
        ui.rewardedVideoHomeButton = Ui("RewardedVideoHomeButton", ui.menu.transform, 200f, 300f, false);
        ui.rewardedVideoHomeHalo = Ui("RewardedVideoHomeHalo", ui.menu.transform, 200f, 300f, false);
        Ui("PlayButton", ui.menu.transform, 0f, -200f).AddComponent<ButtonAnim>();
        GameObject menuPlayer = Ui("MenuPlayer", ui.menu.transform, 0f, 0f);
        // An x scale of 2 is nonzero, so MenuPlayer is still listed by Host.Show.
        menuPlayer.transform.localScale = new Vector3(2f, 1f, 1f);
        menuPlayer.AddComponent<AnimPlayer>();

        ui.controlMenu = Ui("ControlMenu", canvas, 0f, 0f, false);
        // The third argument is x: swipe at -200, right pad at 0, left pad at 200.
        ui.swipe = Ui("Swipe", ui.controlMenu.transform, -200f).AddComponent<Image>();
        ui.padRight = Ui("PadRight", ui.controlMenu.transform, 0f).AddComponent<Image>();
        ui.padLeft = Ui("PadLeft", ui.controlMenu.transform, 200f).AddComponent<Image>();
        // On and off sprites come in pairs, one pair for each control image above.
        ui.swipeOn = new Sprite { name = "swipe on" };
        ui.swipeOff = new Sprite { name = "swipe off" };
        ui.padRightOn = new Sprite { name = "pad right on" };
        ui.padRightOff = new Sprite { name = "pad right off" };
        ui.padLeftOn = new Sprite { name = "pad left on" };
        ui.padLeftOff = new Sprite { name = "pad left off" };
        ui.skinMenu = Ui("SkinMenu", canvas, 0f, 0f, false);

        // GameOver starts active, but at local x -700. With the canvas at the origin, that is past
        // the 700 limit that Host.ShowUi uses to leave objects unprinted.
        ui.gameOver = Ui("GameOver", canvas, -700f, 0f);
        Ui("RespawnButton", ui.gameOver.transform, 0f, 50f);
        Ui("HomeButton", ui.gameOver.transform, 0f, -50f);
        ui.extraLifeBackground = Ui("ExtraLifeBackground", canvas, 0f, 0f, false);
        // The popup is a child of the inactive background, so it stays hidden until the background
        // is shown.
        ui.extraLifePopup = Ui("ExtraLifePopup", ui.extraLifeBackground.transform, 0f, 0f);
        ui.extraLifePopup.AddComponent<Animator>();

        new GameObject("AdManager").AddComponent<AdManager>();
        new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();

        GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.trailPrefab = trail;
        gameManager.botPrefab = bot;
        gameManager.Score = scores;
        gameManager.scoreSlotPlayer = playerSlot.gameObject;
        gameManager.highScore = highScore.gameObject;
        gameManager.scoreOverHighScore = scoreOverHighScore.gameObject;
        // The GameManager receives the same five rank slots, in top-to-bottom order, plus the
        // three special slots built above.
        gameManager.playersScoreSlot = slots;

        new GameObject("Log").AddComponent<Log>();
    }

    static void BuildTutorial()
    {
        Transform canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        // The tutorial's manager sits on its own object named "Canvas", so Host.Show lists this
        // scene's UI as well.
        TutoManager tuto = canvas.gameObject.AddComponent<TutoManager>();
        tuto.tutorialSprites = new List<Sprite>();
        tuto.imagesParent = Ui("Pages", canvas);
        for (int i = 0; i < 3; i++)
        {
            tuto.tutorialSprites.Add(new Sprite { name = "page " + (i + 1) });
            // Three pages: sprites named "page 1" to "page 3", and labels at local x 0, 900 and
            // 1800. A label whose world x reaches 700 or more is left out by Host.Show, so where
            // Pages sits along x decides which page is listed.
            Label("Page" + (i + 1), tuto.imagesParent.transform, "Tutorial page " + (i + 1), 900f * i);
        }
        tuto.pageText = Label("PageText", canvas, "", 0f, -500f);
        tuto.image = Ui("Image", canvas).AddComponent<Image>();
        // The Play button starts inactive.
        tuto.play = Ui("Play", canvas, 0f, -400f, false);
    }
}
