using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The players' palette. The sprites and explosions lists must match the colors list index for
/// index.
/// </summary>
public class ColorManager : MonoBehaviour
{
    public static ColorManager instance;

    public List<Color> colors = new List<Color>();
    public List<Sprite> playerSprites = new List<Sprite>();
    public List<GameObject> explosions = new List<GameObject>();

    List<Color> usedColors = new List<Color>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A colour that no player uses, or any colour once they are all in use.
    /// </summary>
    public Color AssignColor()
    {
        List<Color> free = colors.FindAll(c => !usedColors.Contains(c));
        if (free.Count == 0)
        {
            free = colors;
        }
        Color color = free[Random.Range(0, free.Count)];
        usedColors.Add(color);
        return color;
    }

    public void ReleaseColor(Color color)
    {
        usedColors.Remove(color);
    }

    public Sprite GetPlayerSpriteByColor(Color color)
    {
        return playerSprites[colors.IndexOf(color)];
    }

    public GameObject GetPlayerExplosionByColor(Color color)
    {
        return explosions[colors.IndexOf(color)];
    }

    public Color GetDarkColor(Color color)
    {
        return new Color(color.r * 0.7f, color.g * 0.7f, color.b * 0.7f, color.a);
    }

    /// <summary>
    /// A darker shade that reads on the colour itself.
    /// </summary>
    public Color GetScoreColor(Color color)
    {
        return new Color(color.r * 0.4f, color.g * 0.4f, color.b * 0.4f, color.a);
    }
}
