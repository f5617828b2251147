/*
 * Pulses a UI element's RectTransform, with Grow and UnGrow restarting each other after speed
 * seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ButtonAnim : MonoBehaviour
{
    float startX;
    float startY;
    public float xRatio = 0.05f;
    public float yRatio = 0.05f;
    public float speed = 1.5f;
    

    // Start is called before the first frame update
    void Start()
    {
        startX = this.GetComponent<RectTransform>().localScale.x;
        startY = this.GetComponent<RectTransform>().localScale.y;
        Grow();
    }

    public void Grow()
    {
        // Width grows by xRatio times the aspect, so both axes grow by the same fraction. A 2×1
        // start with both ratios 0.05 targets 2.1×1.05, five percent each.
        float xyRatio = startX / startY;
        this.GetComponent<RectTransform>().transform.DOScale(new Vector3(startX + (xRatio * xyRatio), startY + yRatio, 1f), speed).OnComplete(() => {
            UnGrow();
        });
    }

    public void UnGrow()
    {
        this.GetComponent<RectTransform>().transform.DOScale(new Vector3(startX,startY,1f), speed).OnComplete(() => {
            Grow();
        });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
