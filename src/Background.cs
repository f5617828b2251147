using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class Background : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Color pink;
        ColorUtility.TryParseHtmlString("#ABF8E3",out pink);

        Color green;
        ColorUtility.TryParseHtmlString("#FFFBDB", out green);

        // The four colours go to the mesh's vertices in order, so the mesh must have exactly four
        // vertices. The variable names do not match the hex colours they hold.
        Color[] c = { green, pink, green, pink };

        // Reading .mesh creates a copy of the mesh for this object, so the shared mesh is left
        // unchanged.
        GetComponent<MeshFilter>().mesh.colors = c;
    }
}
