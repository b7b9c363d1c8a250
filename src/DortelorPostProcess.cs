/*
 * Image effect for a camera. Before the scene renders, it feeds exponential height fog values to
 * every shader. After rendering, it either runs a multi-level bloom chain and composites it with
 * exposure and optional LUT color grading, or draws the source straight through a single grading
 * pass when bloom cannot or should not run. OnPreRender writes only global shader state.
 * OnRenderImage creates the material from a hidden shader on first use and then drives its
 * numbered passes in a fixed order. Both callbacks also run in edit mode, so the Scene view shows
 * the same result.
 */
using UnityEngine;

[ExecuteInEditMode]
[ExecuteAlways]
[ImageEffectAllowedInSceneView]
public class DortelorPostProcess : MonoBehaviour
{
    /// <summary>
    /// Falls back to a neutral LUT from Resources when no grading texture is assigned; if that load
    /// also returns null, the field stays null.
    /// </summary>
    public void Awake()
    {
        if (ColorGradingTexture == null)
        {
            var defaultColorGradingTexture = Resources.Load<Texture2D>("DortelorCommon/Textures/Neutral_Lut");
            if (defaultColorGradingTexture != null)
                ColorGradingTexture = defaultColorGradingTexture;
        }
    }


    //parameters
    [Range(-1.00f, 10f), Tooltip("Cutoff Value.")]
    public float
        Threshold;

    [Range(-1.00f, 10f), Tooltip("Cutoff value softness.")]
    public float
        SoftThreshold;

    [Range(0, 2), Tooltip("Bloom Brightness.")]
    public float
        BloomStrength = 0.01f;

    public bool
        UseBloom = true;

    /// <summary>
    /// Exposure in stops: shaders receive 2^CameraExposure, so 1 doubles brightness, -1 halves it
    /// and 0 leaves it unchanged.
    /// </summary>
    [Range(-10, 10), Tooltip("Exposure.")]
    public float
        CameraExposure = 0f;

    public Texture2D
        ColorGradingTexture;
    public bool
        useColorGrading = true;


    /// <summary>
    /// Runs before this camera draws, so fog-aware scene shaders read current globals; the fog
    /// values are recomputed each frame from Camera.current's height.
    /// </summary>
    void OnPreRender()
    {
        if (UseExponentialFog)
        {
            Shader.EnableKeyword("USE_FOG");
            float camY = Camera.current.transform.position.y;
            // Maps HeightFogFalloff from [0,1] to an inverted signed value in [-2,2]: 0 gives 2,
            // 0.5 gives 0 and 1 gives -2.
            float fogHeightFalloff = 1.0f - HeightFogFalloff;
            fogHeightFalloff = (fogHeightFalloff * 4) - 2;
            // Density at the camera's height: with Density 0.002, falloff 2, camera y 2 and Height
            // 1, 2^-(2*1) = 0.25 gives 0.0005; a falloff of 0 leaves Density unchanged at any
            // height.
            float displacedDensity = Density * Mathf.Pow(2, -(fogHeightFalloff * (camY - Height)));

            Shader.SetGlobalVector("uExponentialFogParams",
                new Vector4(displacedDensity, fogHeightFalloff, StartDistance, Density));
            // w carries 1 - MinOpacity, so the default MinOpacity of 1 sends 0.
            Shader.SetGlobalVector("uExponentialFogColorOpacity",
                new Vector4(FogColor.r, FogColor.g, FogColor.b, 1.0f - MinOpacity));
            // Source radius is clamped to [0.00001, 1000], so the shader never receives zero or a
            // larger value.
            Shader.SetGlobalVector("uDirectionalInscatteringColorRadius", new Vector4(
                DirectionalInscatteringColor.r, DirectionalInscatteringColor.g, DirectionalInscatteringColor.b,
                Mathf.Max(Mathf.Min(DirectionalInscatteringSourceRadius, 1000), 0.00001f)));
            // Both falloffs are sent as reciprocals, with divisors held at no less than 0.0001 to
            // avoid division by zero; DistanceFogFalloff is divided by 100 first, so the default 1
            // becomes 0.01 and is sent as 100.
            Shader.SetGlobalVector("uDirectionalInscatteringStartFalloffAndInscatterFalloff",
                new Vector4(DirectionalInscatteringStartDistance,
                    1.0f / Mathf.Max(DirectionalInscatteringDistanceFalloff, 0.0001f),
                    1.0f / Mathf.Max((DistanceFogFalloff / 100), 0.0001f), 0));
        }
        else
            Shader.DisableKeyword("USE_FOG");
    }

    /// <summary>
    /// Shader and material are created on first use and reused afterwards; the exposure globals are
    /// set before the branch so both paths see them.
    /// </summary>
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (this.PostShader == null)
            this.PostShader = Shader.Find("Hidden/DortelorPostProcessShader");

        if (this.PostMaterial == null)
            this.PostMaterial = new Material(PostShader);

        Shader.SetGlobalFloat("uExposure", Mathf.Pow(2, CameraExposure));
        // Inverse is sent precomputed; exposure 2 sends 4 here and 0.25 as the inverse.
        Shader.SetGlobalFloat("uInverseExposure", 1.0f / Mathf.Pow(2, CameraExposure));

        // Bloom runs only when half-float render textures are supported, the source is not an
        // 8-bit ARGB32 target and UseBloom is on; otherwise the else branch draws without bloom.
        if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf) &&
            source.format != RenderTextureFormat.ARGB32 && UseBloom)
        {
            // This branch turns the global USE_HDR_POSTPROCESSING keyword off and the other turns
            // it on, so the keyword follows whichever branch ran last.
            Shader.DisableKeyword("USE_HDR_POSTPROCESSING");
            RenderTextureFormat hdrFormat = RenderTextureFormat.ARGBHalf;


            //bloom code
            {
                // Pass 1 copies the source into a half-size target, with uTexelSize holding one
                // source texel in x and y.
                RenderTexture tempColorGrab =
                    RenderTexture.GetTemporary(source.width / 2, source.height / 2, 0, hdrFormat);
                PostMaterial.SetVector("uTexelSize",
                    new Vector4(1.0f / source.width, 1.0f / source.height, 0.0f, 0.0f));

                this.PostMaterial.SetTexture("_MainTex", source);
                Graphics.Blit(source, tempColorGrab, this.PostMaterial, 1);

                // Pass 2 applies the threshold to the half-size copy, which is released as soon as
                // the bright result exists.
                RenderTexture brightPass =
                    RenderTexture.GetTemporary(source.width / 2, source.height / 2, 0, hdrFormat);
                PostMaterial.SetFloat("uThreshold", Threshold);
                PostMaterial.SetFloat("uSoftThreshold", SoftThreshold);
                PostMaterial.SetTexture("_MainTex", tempColorGrab);
                Graphics.Blit(tempColorGrab, brightPass, this.PostMaterial, 2);
                RenderTexture.ReleaseTemporary(tempColorGrab);

                // Five blur levels follow, each half the size of the one before (1/4 down to 1/64
                // of the source): pass 0 runs horizontally into an H target, then vertically into
                // a V target. uTexelSize carries one axis only, taken from the level it was
                // downsampled from. For 1920x1080, integer division gives V targets of 480x270,
                // 240x135, 120x67, 60x33 and 30x16.
                RenderTexture tempHBloom1 =
                    RenderTexture.GetTemporary(source.width / 4, source.height / 4, 0, hdrFormat);
                PostMaterial.SetVector("uTexelSize", new Vector4(1.0f / brightPass.width, 0.0f, 0.0f, 0.0f));

                this.PostMaterial.SetTexture("_MainTex", brightPass);
                Graphics.Blit(brightPass, tempHBloom1, this.PostMaterial, 0);
                RenderTexture.ReleaseTemporary(brightPass);

                RenderTexture tempVBloom1 =
                    RenderTexture.GetTemporary(source.width / 4, source.height / 4, 0, hdrFormat);
                PostMaterial.SetVector("uTexelSize", new Vector4(0.0f, 1.0f / brightPass.height, 0.0f, 0.0f));
                PostMaterial.SetTexture("_MainTex", tempHBloom1);
                Graphics.Blit(tempHBloom1, tempVBloom1, this.PostMaterial, 0);
                // H targets are released right after use, but every V target is kept, because it
                // feeds the next level and also the final composite.
                RenderTexture.ReleaseTemporary(tempHBloom1);

                RenderTexture tempHBloom2 =
                    RenderTexture.GetTemporary(source.width / 8, source.height / 8, 0, hdrFormat);
                PostMaterial.SetVector("uTexelSize", new Vector4(1.0f / tempVBloom1.width, 0.0f, 0.0f, 0.0f));
                this.PostMaterial.SetTexture("_MainTex", tempVBloom1);
                Graphics.Blit(tempVBloom1, tempHBloom2, this.PostMaterial, 0);

                RenderTexture tempVBloom2 =
                    RenderTexture.GetTemporary(source.width / 8, source.height / 8, 0, hdrFormat);
                PostMaterial.SetVector("uTexelSize", new Vector4(0.0f, 1.0f / tempVBloom1.height, 0.0f, 0.0f));
                this.PostMaterial.SetTexture("_MainTex", tempHBloom2);
                Graphics.Blit(tempHBloom2, tempVBloom2, this.PostMaterial, 0);
                RenderTexture.ReleaseTemporary(tempHBloom2);

                RenderTexture tempHBloom3 =
                    RenderTexture.GetTemporary(source.width / 16, source.height / 16, 0, hdrFormat);
                PostMaterial.SetVector("uTexelSize", new Vector4(1.0f / tempVBloom2.width, 0.0f, 0.0f, 0.0f));
                this.PostMaterial.SetTexture("_MainTex", tempVBloom2);
                Graphics.Blit(tempVBloom2, tempHBloom3, this.PostMaterial, 0);

                RenderTexture tempVBloom3 =
                    RenderTexture.GetTemporary(source.width / 16, source.height / 16, 0, hdrFormat);
                PostMaterial.SetVector("uTexelSize", new Vector4(0.0f, 1.0f / tempVBloom2.height, 0.0f, 0.0f));
                this.PostMaterial.SetTexture("_MainTex", tempHBloom3);
                Graphics.Blit(tempHBloom3, tempVBloom3, this.PostMaterial, 0);
                RenderTexture.ReleaseTemporary(tempHBloom3);


                RenderTexture tempHBloom4 =
                    RenderTexture.GetTemporary(source.width / 32, source.height / 32, 0, hdrFormat);
                PostMaterial.SetVector("uTexelSize", new Vector4(1.0f / tempVBloom3.width, 0.0f, 0.0f, 0.0f));
                this.PostMaterial.SetTexture("_MainTex", tempVBloom3);
                Graphics.Blit(tempVBloom3, tempHBloom4, this.PostMaterial, 0);

                RenderTexture tempVBloom4 =
                    RenderTexture.GetTemporary(source.width / 32, source.height / 32, 0, hdrFormat);
                PostMaterial.SetVector("uTexelSize", new Vector4(0.0f, 1.0f / tempVBloom3.height, 0.0f, 0.0f));
                this.PostMaterial.SetTexture("_MainTex", tempHBloom4);
                Graphics.Blit(tempHBloom4, tempVBloom4, this.PostMaterial, 0);
                RenderTexture.ReleaseTemporary(tempHBloom4);

                RenderTexture tempHBloom5 =
                    RenderTexture.GetTemporary(source.width / 64, source.height / 64, 0, hdrFormat);
                PostMaterial.SetVector("uTexelSize", new Vector4(1.0f / tempVBloom4.width, 0.0f, 0.0f, 0.0f));
                this.PostMaterial.SetTexture("_MainTex", tempVBloom4);
                Graphics.Blit(tempVBloom4, tempHBloom5, this.PostMaterial, 0);

                RenderTexture tempVBloom5 =
                    RenderTexture.GetTemporary(source.width / 64, source.height / 64, 0, hdrFormat);
                PostMaterial.SetVector("uTexelSize", new Vector4(0.0f, 1.0f / tempVBloom4.height, 0.0f, 0.0f));
                this.PostMaterial.SetTexture("_MainTex", tempHBloom5);
                Graphics.Blit(tempHBloom5, tempVBloom5, this.PostMaterial, 0);
                RenderTexture.ReleaseTemporary(tempHBloom5);

                // All five blurred levels are bound at once for pass 3, which combines them with
                // the source using BloomStrength and the exposure factor.
                this.PostMaterial.SetTexture("_BloomTex64", tempVBloom5);
                this.PostMaterial.SetTexture("_BloomTex32", tempVBloom4);
                this.PostMaterial.SetTexture("_BloomTex16", tempVBloom3);
                this.PostMaterial.SetTexture("_BloomTex8", tempVBloom2);
                this.PostMaterial.SetTexture("_BloomTex4", tempVBloom1);
                PostMaterial.SetFloat("uBloomStrength", BloomStrength);
                PostMaterial.SetFloat("uExposure", Mathf.Pow(2, CameraExposure));

                // The grading keyword is set on the material, not globally, and the LUT is bound
                // only while grading is enabled.
                if (useColorGrading)
                {
                    PostMaterial.EnableKeyword("USE_COLOR_GRADING");
                    PostMaterial.SetTexture("_uLUTTexture", ColorGradingTexture);
                }
                else
                    PostMaterial.DisableKeyword("USE_COLOR_GRADING");

                PostMaterial.SetTexture("_MainTex", source);
                Graphics.Blit(source, destination, this.PostMaterial, 3);

                // V targets return to the temporary pool only after pass 3 has read them.
                RenderTexture.ReleaseTemporary(tempVBloom5);

                RenderTexture.ReleaseTemporary(tempVBloom4);

                RenderTexture.ReleaseTemporary(tempVBloom3);

                RenderTexture.ReleaseTemporary(tempVBloom2);

                RenderTexture.ReleaseTemporary(tempVBloom1);
            }
        }
        //draw with LUT
        else
        {
            // Without bloom, pass 4 draws the source straight into the destination, with the same
            // material-level grading toggle.
            Shader.EnableKeyword("USE_HDR_POSTPROCESSING");

            if (useColorGrading)
            {
                PostMaterial.EnableKeyword("USE_COLOR_GRADING");
                PostMaterial.SetTexture("_uLUTTexture", ColorGradingTexture);
            }
            else
                PostMaterial.DisableKeyword("USE_COLOR_GRADING");

            PostMaterial.SetTexture("_MainTex", source);
            Graphics.Blit(source, destination, this.PostMaterial, 4);

            return;
        }
    }

    /// <summary>
    /// Fog fields are read only in OnPreRender; when UseExponentialFog is false, the USE_FOG global
    /// keyword is disabled and none of the fog globals are updated.
    /// </summary>
    public bool UseExponentialFog = true;

    [Range(0, 1), Tooltip("Density of the fog")]
    public float Density = 0.002f;

    [Range(0, 1), Tooltip("Fog opacity")] public float MinOpacity = 1;
    [Range(0, 1), Tooltip("Controls amount of distance fog vs source.height fog")]
    public float HeightFogFalloff = 0.0f;
    public float Height = 1.0f;

    [ColorUsageAttribute(false, true)] public Color FogColor;

    public float StartDistance = 1;

    public float DistanceFogFalloff = 1;

    public float DirectionalInscatteringStartDistance = 1;
    public float DirectionalInscatteringDistanceFalloff = 1;
    [ColorUsageAttribute(false, true)] public Color DirectionalInscatteringColor;
    public float DirectionalInscatteringSourceRadius = 1;

    /// <summary>
    /// Assigned in OnRenderImage; Shader.Find returns null if the hidden shader is not part of the
    /// build.
    /// </summary>
    private Shader PostShader;
    private Material PostMaterial;
}
