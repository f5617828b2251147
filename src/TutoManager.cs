/*
 * Runs a paged tutorial: each page change slides a parent of the images horizontally and updates a
 * page counter. Paging goes through the public Next and Previous methods, which are also driven by
 * horizontal swipes from a static LeanTouch event subscribed in Start. The play button appears
 * only on the last page. Play unsubscribes, marks the tutorial as seen and loads scene 0.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutoManager : MonoBehaviour
{

    /// <summary>
    /// Static, so the flag survives the scene load in Play.
    /// </summary>
    public static bool hasBeenSeen = false;

    public List<Sprite> tutorialSprites;
    int currentPage = 0;
    public Text pageText;
    public Image image;
    public GameObject play;
    public GameObject imagesParent;

    /// <summary>
    /// Local X of the images parent for pages 0, 1 and 2, spaced 900 units apart.
    /// </summary>
    int[] positions = { 0, -900, -1800 };

    void Start()
    {
        ShowSprite();
        SetPageNumber();

        Lean.Touch.LeanTouch.OnFingerSwipe += OnFingerSwipe;
    }

    void ShowSprite()
    {
        imagesParent.transform.DOLocalMoveX(positions[currentPage], 0.3f);

        play.SetActive(false);

        // Play is hidden first and shown again only on the last page, for example index 2 of three
        // sprites.
        if (currentPage == (tutorialSprites.Count - 1))
        {
            play.SetActive(true);
        }
    }

    void SetPageNumber()
    {
        // Shown one-based, so index 0 of 3 reads "1/3".
        pageText.text = (currentPage + 1) + "/" + tutorialSprites.Count;
    }

    public void Next()
    {
        // The bounds check keeps currentPage inside the sprite list, so Next does nothing on the
        // last page.
        if (currentPage + 1 < tutorialSprites.Count)
        {

            currentPage++;
            ShowSprite();
            SetPageNumber();
        }
    }

    public void Previous()
    {
        if (currentPage - 1 >= 0)
        {

            currentPage--;
            ShowSprite();
            SetPageNumber();
        }
    }

    public void Play()
    {
        // Unsubscribing before the scene load stops the static event from calling into this
        // component once it is gone.
        Lean.Touch.LeanTouch.OnFingerSwipe -= OnFingerSwipe;
        hasBeenSeen = true;
        SceneManager.LoadScene(0);
    }

    public void OnFingerSwipe(Lean.Touch.LeanFinger finger)
    {
        // Get the distance of the swipe (in pixels)
        Vector2 delta = finger.SwipeDelta;

        // Ignores swipes that are shorter than 20 pixels on both axes.
        if (Mathf.Abs(delta.x) >= 20.0f || Mathf.Abs(delta.y) >= 20.0f)
        {
            // A mostly horizontal leftward swipe goes forward: delta (-50, 10) calls Next, while
            // (5, -60) calls neither method.
            if (delta.x < -Mathf.Abs(delta.y))
            {
                Next();
            }

            if (delta.x > Mathf.Abs(delta.y))
            {
                Previous();
            }
        }
    }
}
