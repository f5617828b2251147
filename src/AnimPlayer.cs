/*
 * Pulses the transform's scale with DOTween between its starting size and a slightly larger one,
 * each half taking speed seconds. Grow and UnGrow start each other on completion, so the loop
 * never ends by itself.
 */
using DG.Tweening;
using UnityEngine;

public class AnimPlayer : MonoBehaviour
{
    float startX;
    float startY;
    public float xRatio = 0.05f;
    public float yRatio = 0.05f;
    public float speed = 1.5f;

    // Start is called before the first frame update
    void Start()
    {
        startX = this.transform.localScale.x;
        startY = this.transform.localScale.y;
        Grow();
    }

    public void Grow()
    {
        float xyRatio = startX / startY;
        this.transform.DOScale(new Vector3(startX + (xRatio * xyRatio), startY + yRatio, 1f), speed).OnComplete(() => {
            UnGrow();
        });
    }

    public void UnGrow()
    {
        this.transform.DOScale(new Vector3(startX, startY, 1f), speed).OnComplete(() => {
            Grow();
        });
    }
}
