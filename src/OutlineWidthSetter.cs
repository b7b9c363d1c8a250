/*
 * Pushes the outline width into a global shader float before each camera render.
 */
using UnityEngine;

[ExecuteAlways]
[ExecuteInEditMode]
public class OutlineWidthSetter : MonoBehaviour
{
    [Range(1, 10)]
    public float OutlineWidth = 4;
    
    void OnPreRender()
    {
        Shader.SetGlobalFloat("_OutlinePixelWidth", OutlineWidth);
    }
}
