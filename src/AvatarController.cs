/*
 * Looks up an avatar's sprites, animator and object by name, pairing names[i] with avatars[i].
 * Each getter finds the index and reads the Avatar or Animator component on that object. instance
 * is set in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarController : MonoBehaviour
{
    public static AvatarController instance;

    public List<GameObject> avatars = new List<GameObject>();
    public List<string> names = new List<string>();

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
    }

    int GetIndexForName(string name)
    {
        // A name not in the list gives -1, and indexing avatars with -1 throws
        // ArgumentOutOfRangeException, so every getter needs a known name.
        return names.IndexOf(name);
    }

    public Sprite GetTail(string name)
    {
        return avatars[GetIndexForName(name)].GetComponent<Avatar>().tail;
    }
    public Sprite GetTailTurn(string name)
    {
        return avatars[GetIndexForName(name)].GetComponent<Avatar>().tailTurn;
    }
    public Sprite GetTile(string name)
    {
        return avatars[GetIndexForName(name)].GetComponent<Avatar>().zone;
    }
    public Sprite GetTileBordure(string name)
    {
        return avatars[GetIndexForName(name)].GetComponent<Avatar>().bordure;
    }
    public Animator GetAnimator(string name)
    {
        return avatars[GetIndexForName(name)].GetComponent<Animator>();
    }
    public GameObject GetBornAnimation(string name)
    {
        return avatars[GetIndexForName(name)].GetComponent<Avatar>().bornAnimation;
    }
}
