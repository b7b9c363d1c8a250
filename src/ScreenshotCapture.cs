/*
 * On a camera, switches off a serialized 3D camera's GameObject at startup and makes this camera
 * clear to a solid color. It can also build a flat quad mesh.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ScreenshotCapture : MonoBehaviour
{
    private GameObject ScreenshotPlane;
    private RenderTexture SSTex;
    [SerializeField] private Camera Camera3D;
    bool capture = true;
    /// <summary>
    /// Quad spanning -1 to 1 in X and Y at z 0, wound 0-1-2 and 0-2-3, with no UVs or normals.
    /// </summary>
    Mesh CreatePlane()
    {
        var Mesh = new Mesh();
        Mesh.name = "ScreenshotPlaneMesh";
        Mesh.vertices = new Vector3[]
        {
            new Vector3(-1, -1, 0),
            new Vector3(1, -1, 0),
            new Vector3(1, 1, 0),
            new Vector3(-1, 1, 0),
        };
        Mesh.triangles = new int[]
        {
            0, 1, 2,
            0, 2, 3
        };
        return Mesh;
    }

    void Awake()
    {
        // Camera3D must be assigned in the inspector, or this line throws NullReferenceException.
        Camera3D.gameObject.SetActive(false);
        GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
    }
}
