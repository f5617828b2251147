using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class Background : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Color mint;
        ColorUtility.TryParseHtmlString("#ABF8E3",out mint);

        Color cream;
        ColorUtility.TryParseHtmlString("#FFFBDB", out cream);

        // The four colours go to the mesh's vertices in order, so the mesh must have exactly four
        // vertices.
        Color[] c = { cream, mint, cream, mint };

        // Reading .mesh creates a copy of the mesh for this object, so the shared mesh is left
        // unchanged.
        GetComponent<MeshFilter>().mesh.colors = c;
    }
}
