/*
 * Holds one avatar's sprites and object for AvatarController to hand out.
 */
using UnityEngine;
using UnityEngine.UI;

public class Avatar : MonoBehaviour
{
    public Sprite tail;
    public Sprite tailTurn;
    public Sprite zone;
    public Sprite bordure;
    public GameObject bornAnimation;
}
