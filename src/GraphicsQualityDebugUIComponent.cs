/*
 * UI hooks for graphics debugging: the bloom and color grading toggles both route to
 * TogglePostProcessEffect tagged with an effect value, and a separate handler flips a GameObject's
 * active state.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicsQualityDebugUIComponent : MonoBehaviour
{
    public enum EPostProcessEffect
    {
        Bloom,
        ColorGrading,
    }
    
    public void TogglePostProcessEffect(EPostProcessEffect effect, Toggle toggle)
    {
        if (toggle == null)
        {
            return;
        }
    }
    
    public void ToggleColorGrading(Toggle toggle)
    {
        TogglePostProcessEffect(EPostProcessEffect.ColorGrading, toggle);
    }

    public void ToggleBloom(Toggle toggle)
    {
        TogglePostProcessEffect(EPostProcessEffect.Bloom, toggle);
    }

    /// <summary>
    /// Uses activeSelf, so a child of an inactive parent still flips its own flag.
    /// </summary>
    public void ToggleGameObjectActive(GameObject other)
    {
        other.SetActive(!other.activeSelf);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

}
