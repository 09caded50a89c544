/*
 * Gives the attached mesh a colour blend by setting per-vertex colours on its shared mesh at
 * Start.
 */
using UnityEngine;

public class Gradient : MonoBehaviour
{
    public Color startColor = Color.red;
    public Color endColor = Color.blue;

    void Start()
    {
        CreateGradient();
    }

    public void CreateGradient()
    {
        Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
        Color[] colors = new Color[mesh.vertices.Length];

        // Only the first four vertices get colours, so the mesh needs at least four; any others
        // stay at the default zero colour.
        colors[0] = startColor;
        colors[1] = endColor;

        colors[2] = startColor;
        colors[3] = endColor;

        mesh.colors = colors;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
