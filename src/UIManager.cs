/*
 * Switches the game's UI panels: the main menu, the control and skin menus, the in-game scores and
 * control pads, the game over panel and the extra life popup. Other code reaches it through a
 * static instance set in Start. It reads GameManager and AdManager state to decide which reward
 * button and heart icons appear. ShowMenu turns the best score into a percentage label and an
 * animated bar, and HideMenu resets that bar to zero width.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIManager : MonoBehaviour
{

    /// <summary>
    /// Set in Start rather than Awake, and it holds the last UIManager that ran Start.
    /// </summary>
    public static UIManager instance;

    public GameObject scoreObject;
    public GameObject controlLeft;
    public GameObject controlRight;
    public GameObject controlMenu;
    public GameObject skinMenu;
    public GameObject menu;


    public Image swipe;
    public Sprite swipeOn;
    public Sprite swipeOff;
    public Image padRight;
    public Sprite padRightOn;
    public Sprite padRightOff;
    public Image padLeft;
    public Sprite padLeftOn;
    public Sprite padLeftOff;

    public RectTransform highScoreBar;
    public Text highScoreText;

    public GameObject heart;
    public GameObject heartMenu;
    /// <summary>
    /// Horizontal gap between the end of the high score bar and its label.
    /// </summary>
    static float bestScoreTextMargin = 5f;

    public GameObject gameOver;

    public GameObject extraLifePopup;
    public GameObject extraLifeBackground;
    /// <summary>
    /// Records whether the extra life popup is open, so its open and close animations fire only on
    /// a change of state.
    /// </summary>
    bool popupExtraLifeOpen;

    public GameObject rewardedVideoHomeButton;

    public GameObject rewardedVideoHomeHalo;

    void Start()
    {
        instance = this;
    }

    public void showControl(int id)
    {

        // Id 1 shows the right pad and id 2 the left; any other id shows neither.
        if (id == 1)
        {
            controlRight.SetActive(true);
        }

        if (id == 2)
        {
            controlLeft.SetActive(true);
        }

    }

    public void ShowScores()
    {
        scoreObject.SetActive(true);
    }

    public void HideMenu()
    {
        // Collapses the bar to zero width so the next ShowMenu grows it from empty.
        highScoreBar.sizeDelta = new Vector2(0f, highScoreBar.sizeDelta.y);
        menu.SetActive(false);
    }

    public void ShowMenu(string savedNickname, int lastScore, int bestScore, string lastKill, string bestKill)
    {

        // The reward button appears only when an AdManager exists, the mode is RETRY, a video is
        // ready, at least 7 games have been played and no extra life is held; each time it
        // appears, an analytics event is logged.
        if (AdManager.instance != null && GameManager.instance.rewardedVideoMode == Common.RewardedVideoMode.RETRY && AdManager.instance.HasRewardedVideoReady()
            && GameManager.instance.nbParties >= 7 && !GameManager.instance.extralife)
        {
            AnalyticsManager.LogCustomEvent("ShowExtraLifePopup 2", 1f);

            rewardedVideoHomeButton.SetActive(true);
            rewardedVideoHomeHalo.SetActive(true);
        }
        else
        {
            rewardedVideoHomeButton.SetActive(false);
            rewardedVideoHomeHalo.SetActive(false);
        }


        if (GameManager.instance.rewardedVideoMode == Common.RewardedVideoMode.RETRY && GameManager.instance.extralife)
        {
            heartMenu.SetActive(true);
        }
        else
        {
            heartMenu.SetActive(false);
        }

        menu.SetActive(true);
        controlLeft.SetActive(false);
        controlRight.SetActive(false);
        scoreObject.SetActive(false);

        // The nickname field is found by name and filled only when the saved nickname is
        // non-empty.
        if (savedNickname != String.Empty)
        {
            GameObject.Find("Nickname").GetComponent<InputField>().text = savedNickname;
        }


        float pourcent = GameManager.ScoreIntToPercent(bestScore);

        // Caps both the label and the bar at 100%.
        pourcent = Mathf.Min(100f, pourcent);

        string t = pourcent.ToString("F2");
        // Pads the integer part to two digits, so 7.5 becomes "7.50" and then "07.50".
        if (pourcent < 10f)
        {
            t = "0" + t;
        }

        highScoreText.text = t + "%";

        // A full bar is 228.7 wide: 50% gives 114.35, and the label then sits at 5 + 114.35 =
        // 119.35.
        float widthVal = 228.7f * (pourcent / 100f);

        Vector3 textPos = new Vector3(bestScoreTextMargin + widthVal, highScoreText.transform.localPosition.y, highScoreText.transform.localPosition.z);
        Vector2 barSize = new Vector2(widthVal, highScoreBar.sizeDelta.y);
        // The label jumps to its final X at once, while the bar grows to meet it over one second.
        highScoreText.transform.localPosition = textPos;

        DOTween.To(() => highScoreBar.sizeDelta, sizeDelta => highScoreBar.sizeDelta = sizeDelta, barSize, 1f);
    }

    public void RefreshHearthState()
    {
        if (GameManager.instance.extralife)
        {
            heart.SetActive(true);
            // The Bounce trigger fires on every refresh while a life is held.
            heart.GetComponent<Animator>().SetTrigger("Bounce");
        }
        else
        {
            heart.SetActive(false);
        }
    }

    public void HideSkinMenu()
    {
        skinMenu.SetActive(false);
    }

    public void HideControlMenu()
    {
        controlMenu.SetActive(false);
    }

    public void ShowControlMenu(int currentControl)
    {
        menu.SetActive(false);
        controlMenu.SetActive(true);

        // Each of the three indicators turns on only for its own control value:
        // Common.PlayerInputType.GESTURE, 1 or 2.
        if (currentControl == Common.PlayerInputType.GESTURE)
        {
            swipe.sprite = swipeOn;
        }
        else
        {
            swipe.sprite = swipeOff;
        }

        if (currentControl == 1)
        {
            padRight.sprite = padRightOn;
        }
        else
        {
            padRight.sprite = padRightOff;
        }

        if (currentControl == 2)
        {
            padLeft.sprite = padLeftOn;
        }
        else
        {
            padLeft.sprite = padLeftOff;
        }
    }

    public void ShowSkinMenu()
    {
        menu.SetActive(false);
        skinMenu.SetActive(true);
    }

    public void ShowGameOverScreen()
    {

        // The panel is reset to local zero and zero scale before the tween, so each showing pops
        // in from nothing over 0.5 s.
        gameOver.transform.localPosition = Vector3.zero;
        gameOver.transform.localScale = Vector3.zero;

        gameOver.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f);
    }

    public void HideGameOverScreen()
    {
        // Moves the panel to world X -700 without deactivating it; ShowGameOverScreen later resets
        // its local position.
        gameOver.transform.position = new Vector3(-700f, gameOver.transform.position.y, gameOver.transform.position.z);
    }

    public void ShowExtraLifeScreen()
    {
        extraLifeBackground.SetActive(true);

        extraLifePopup.transform.localPosition = Vector3.zero;

        // The guard keeps repeated calls from replaying the bounce while the popup is already
        // open.
        if (!popupExtraLifeOpen)
            extraLifePopup.GetComponent<Animator>().SetTrigger("PlayBounce");

        popupExtraLifeOpen = true;
    }

    public void HideExtraLifeScreen()
    {
        // Close fires only if the popup was open, so hiding it twice sends a single trigger.
        if(popupExtraLifeOpen)
            extraLifePopup.GetComponent<Animator>().SetTrigger("Close");

        popupExtraLifeOpen = false;

        extraLifeBackground.SetActive(false);
    }
}
