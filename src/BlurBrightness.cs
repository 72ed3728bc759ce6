/*
 * Camera image effect that freezes the screen as a tinted blur. The first OnRenderImage after the
 * texture is cleared downsamples the frame, blurs it over several passes and keeps the result. It
 * then sets the camera's culling mask to 0 and its clear flags to Color, so the scene stops being
 * drawn and each later frame just shows the stored texture. OnDisable frees the texture and
 * material and restores the saved camera settings, so disabling and enabling again captures a new
 * frame. CheckResources runs every frame, creates the material if needed and disables the
 * component when the platform or shader can't support it.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof (Camera))]
public class BlurBrightness : MonoBehaviour
{
    [Range(0.0f, 1.0f)]
    public float m_desaturate = 0.0f;
    public BlurType m_blurType;

    [Range(0, 6)]
    public int m_downsample = 1;

    [Range(0.0f, 10.0f)]
    public float m_blurSize = 3.0f;

    [Range(1, 4)]
    public int m_blurIterations = 2;

    public Shader m_blurShader = null;

    public Color m_multiplyColor = Color.white;
    public Color m_addColor = Color.black;

    private bool _supportHDRTextures = true;
    private bool _isSupported = true;
    private RenderTexture _renderTexture;

    Material _blurMaterial = null;
    Camera _camera;

    /// <summary>
    /// Nullable so OnDisable restores only the camera settings that were actually overwritten.
    /// </summary>
    int? _cameraCullingMask;
    CameraClearFlags? _cameraClearFlags;
    bool _supportDX11 = false;

    Material CheckShaderAndCreateMaterial(Shader p_s, Material p_m2Create) {
        if (!p_s) {
            Debug.Log("Missing shader in " + ToString());
            NotSupported();
            return null;
        }

        // Reuses the cached material when it was built from this shader; otherwise it makes a new
        // one with DontSave, so it is not written into the scene.
        if (p_s.isSupported && p_m2Create && p_m2Create.shader == p_s) {
            return p_m2Create;
        }

        if (!p_s.isSupported) {
            NotSupported();
            Debug.Log("The shader " + p_s.ToString() + " on effect " + ToString() + " is not supported on this platform!");
            return null;
        } else {
            p_m2Create = new Material(p_s);
            p_m2Create.hideFlags = HideFlags.DontSave;
            if (p_m2Create) {
                return p_m2Create;
            } else {
                return null;
            }
        }
    }

    Material CreateMaterial(Shader p_s, Material p_m2Create) {
        if (!p_s) {
            Debug.Log("Missing shader in " + ToString());
            return null;
        }

        // Unlike CheckShaderAndCreateMaterial, this returns null without disabling the component.
        if (p_m2Create && (p_m2Create.shader == p_s) && (p_s.isSupported))
            return p_m2Create;

        if (!p_s.isSupported) {
            return null;
        } else {
            p_m2Create = new Material(p_s);
            p_m2Create.hideFlags = HideFlags.DontSave;
            if (p_m2Create)
                return p_m2Create;
            else
                return null;
        }
    }

    void Awake() {
        _camera = GetComponent<Camera>();
    }

    private void OnEnable() {
        // Clears an earlier unsupported result so the next CheckResources tests again.
        _isSupported = true;
    }

    bool CheckSupport() {
        return CheckSupport(false);
    }

    private void Start() {
        CheckResources();
    }

    bool CheckSupport(bool p_needDepth) {
        _isSupported = true;
        _supportHDRTextures = SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf);
        // Needs shader model 5.0 or higher plus compute shaders.
        _supportDX11 = SystemInfo.graphicsShaderLevel >= 50 && SystemInfo.supportsComputeShaders;

        if (!SystemInfo.supportsImageEffects) {
            NotSupported();
            return false;
        }

        if (p_needDepth && !SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth)) {
            NotSupported();
            return false;
        }

        if (p_needDepth)
            GetComponent<Camera>().depthTextureMode |= DepthTextureMode.Depth;

        return true;
    }

    bool CheckSupport(bool p_needDepth, bool p_needHdr) {
        if (!CheckSupport(p_needDepth))
            return false;

        if (p_needHdr && !_supportHDRTextures) {
            NotSupported();
            return false;
        }

        return true;
    }

    bool Dx11Support() {
        return _supportDX11;
    }

    void ReportAutoDisable() {
        Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
    }

    bool CheckShader(Shader p_s) {
        Debug.Log("The shader " + p_s.ToString() + " on effect " + ToString() + " is not part of the Unity 3.2+ effects suite anymore. For best performance and quality, please ensure you are using the latest Standard Assets Image Effects (Pro only) package.");

        // Returns false in both branches; the only difference is that an unsupported shader also
        // disables the component.
        if (!p_s.isSupported) {
            NotSupported();
            return false;
        } else {
            return false;
        }
    }

    void NotSupported() {
        // Disabling the component triggers OnDisable, which releases resources and restores the
        // camera.
        enabled = false;
        _isSupported = false;
    }

    bool CheckResources() {
        CheckSupport(false);

        _blurMaterial = CheckShaderAndCreateMaterial(m_blurShader, _blurMaterial);

        if (!_isSupported) {
            ReportAutoDisable();
        }

        return _isSupported;
    }

    void OnDisable() {
        // The material uses DontSave, so it has to be destroyed here.
        if (_blurMaterial) {
            DestroyImmediate(_blurMaterial);
        }
        if (_renderTexture != null) {
            RenderTexture.ReleaseTemporary(_renderTexture);
            _renderTexture = null;
        }

        if (_camera != null) {
            // Reset lost camera parameters
            if (_cameraCullingMask != null) {
                _camera.cullingMask = (int)_cameraCullingMask;
                _cameraCullingMask = null;
            }
            if (_cameraClearFlags != null) {
                _camera.clearFlags = (CameraClearFlags)_cameraClearFlags;
                _cameraClearFlags = null;
            }
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination) {

        // Without a working material the frame passes through unchanged.
        if (CheckResources() == false) {
            Graphics.Blit(source, destination);
            return;
        }

        // The blur is built only once. After that the stored texture is shown until OnDisable
        // clears it.
        if (_renderTexture == null) {
            // Scales the blur size to the smaller texture. With downsample 1, f = 0.5 and blur
            // size 3 gives a spread of 1.5.
            float f = 1.0f / (1.0f * (1 << m_downsample));

            _blurMaterial.SetColor("_MultiplyColor", m_multiplyColor);
            _blurMaterial.SetColor("_AddColor", m_addColor);
            _blurMaterial.SetFloat("_Desaturate", m_desaturate);

            _blurMaterial.SetVector("_Parameter", new Vector4(m_blurSize * f, -m_blurSize * f, 0.0f, 0.0f));

            source.filterMode = FilterMode.Bilinear;

            var rtW = source.width >> m_downsample;
            // Downsample 1 halves each side, so 1920×1080 becomes 960×540.
            var rtH = source.height >> m_downsample;

            _renderTexture = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
            _renderTexture.filterMode = FilterMode.Bilinear;
            // Pass 0 downsamples and applies the colour, desaturate and spread settings.
            Graphics.Blit(source, _renderTexture, _blurMaterial, 0);

            // Standard Gauss uses passes 1 and 2; any other type uses passes 3 and 4.
            int pass = (m_blurType == BlurType.StandardGauss) ? 0 : 2;

            for (int i = 0; i < m_blurIterations; i++) {
                float iterationOffs = (i * 1.0f);
                // Each iteration widens the spread by one texel: with f·size 1.5, iteration 0 uses
                // 1.5 and iteration 1 uses 2.5.
                _blurMaterial.SetVector("_Parameter", new Vector4(m_blurSize * f + iterationOffs, -m_blurSize * f - iterationOffs, 0.0f, 0.0f));

                // vertical blur
                RenderTexture rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
                rt2.filterMode = FilterMode.Bilinear;
                Graphics.Blit(_renderTexture, rt2, _blurMaterial, 1 + pass);
                // Each pass gets a fresh temporary texture and frees the previous one, so only the
                // latest result is held.
                RenderTexture.ReleaseTemporary(_renderTexture);
                _renderTexture = rt2;

                // horizontal blur
                rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
                rt2.filterMode = FilterMode.Bilinear;
                Graphics.Blit(_renderTexture, rt2, _blurMaterial, 2 + pass);
                RenderTexture.ReleaseTemporary(_renderTexture);
                _renderTexture = rt2;
            }

            if (_camera != null) {
                _cameraCullingMask = _camera.cullingMask;
                // Once the blur is stored, the camera stops drawing the scene, which is what
                // freezes the frame.
                _camera.cullingMask = 0;
                _cameraClearFlags = _camera.clearFlags;
                _camera.clearFlags = CameraClearFlags.Color;
            }
        }

        Graphics.Blit(_renderTexture, destination);
    }
}
