/*
 * Drives one animated row of a score board: it shows a percentage with a position and name, tints
 * its two images, and slides along local X with DOTween. Movement tweens are stored so KillTweens
 * can stop them before the row is placed again or removed. RemoveFromBoard slides the row out,
 * fades it, and destroys it.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ScoreSlot : MonoBehaviour
{



    /// <summary>
    /// Holds the movement tweens started here so KillTweens can stop them; the fade tween in
    /// RemoveFromBoard is never added.
    /// </summary>
    private List<Tweener> tweeners = new List<Tweener>();

    public Text points;
    public Image image;
    public Image image2;

    public int currentPosition;
    public int position;
    /// <summary>
    /// Local Y for board positions 0 to 4, read by AddToBoard with an extra 50 added.
    /// </summary>
    public float[] yPos = { 0f, -30f, -47f, -71f, -94f };

    public void SetColor(Color color)
    {
        image.color = color;
        image2.color = color;
        // The text color is looked up from the slot color through ColorManager rather than set to
        // it directly.
        points.color = ColorManager.instance.GetScoreColor(color);
    }

    public void KillTweens()
    {
        foreach (Tweener tw in tweeners)
        {
            tw.Kill();
        }
    }

    public void setHighscoreWidth(float pc)
    {
        // Caps pc at 1 so the slot never moves past full width; pc 0.5 gives size 69 and a target
        // X of -537.
        pc = Mathf.Min(1f, pc);

        float size = Mathf.Floor(138 * pc);
        Tweener tw = transform.DOLocalMoveX(-670f + size + 64f, 1f);
        tweeners.Add(tw);
    }

    public void SetHighScorePoints(int score)
    {
        float pourcent = GameManager.ScoreIntToPercent(score);
        points.text = pourcent + "% ";
    }

    public void SetWidth(float pc)
    {
        // Unlike setHighscoreWidth, pc is not capped here; pc 0.4 gives size 60 and a target X of
        // 90, so a larger pc moves the row further left.
        float size = Mathf.Floor(150 * pc);
        Tweener tw = transform.DOLocalMoveX(100f - size + 50f, 1f);
        tweeners.Add(tw);
    }

    public void SetPoints(int score, string pseudo)
    {
        float pourcent = GameManager.ScoreIntToPercent(score);
        // position + 1 is added as an int before the string concatenation, so position 0 reads "1-
        // ".
        points.text = position + 1 + "- " + pourcent + "% " + pseudo;
    }

    public void SetPosition(int pPosition)
    {
        position = pPosition;
        // The sibling index follows the board position, so the hierarchy order matches the
        // ranking.
        transform.SetSiblingIndex(position);
    }

    public void AddToBoard(int position)
    {
        // Stops running slides first so a stale tween cannot pull the row away from its new start
        // point.
        KillTweens();
        transform.localPosition = new Vector3(250f, yPos[position] + 50f, 0f);
    }

    public void RemoveFromBoard()
    {
        KillTweens();
        Tweener tw = transform.DOLocalMoveX(250f, 1f);

        tweeners.Add(tw);

        Color faded = new Color(image.color.r, image.color.g, image.color.b, 0f);

        // Fades only image, not image2 or the text, over 1.2 s, then destroys the whole
        // GameObject; this tween is untracked, so KillTweens does not cancel the destruction.
        DOTween.To(() => image.color, a => image.color = a, faded, 1.2f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }


}
