using UnityEngine;

/// <summary>
/// The methods here are empty, so the vignette field is never used.
/// </summary>
public class CameraVignettage : MonoBehaviour
{

    public GameObject vignette;
    // Start is called before the first frame update
    void Start()
    {
    }

    public void AdaptVignette()
    {
    }
}
