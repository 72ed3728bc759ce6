/*
 * Captures square crops of the screen into textures and into a single PNG under
 * persistentDataPath, through a static instance set in Start. Start halves the capture size on
 * screens taller than 2000 px and allocates a full-size render texture plus two square textures
 * whose side is _width. The parameterless CaptureScreenshot renders the main camera without the UI
 * layer in the same frame and crops a square around the player. It then marks the texture dirty so
 * that GetSprite rebuilds its sprite. The GameObject overload waits for the end of the frame,
 * renders that object's camera, crops the vertical middle and destroys the object. Both overloads
 * write the same file, so the last capture overwrites the one before it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ScreenshotSystem : MonoBehaviour
{
    public float m_frequency = 20f;

    static ScreenshotSystem _instance;
    
    /// <summary>
    /// Static because the static capture methods and the crop arithmetic use them.
    /// </summary>
    static int _width;
    static int _height;

    RenderTexture _renderTexture;
    Texture2D _texture;
    Sprite _sprite;
    Rect _rect;
    Texture2D _textureShare;

    bool _dirty;
    float _timer;

    public static string FilePath()
    {
        return Application.persistentDataPath + "/screenshot.png";
    }

    public void Start()
    {
        _instance = this;
        _width = Screen.width;
        _height = Screen.height;

        // For example, a 1440x2960 screen is captured at 720x1480.
        if(_height > 2000)
        {
            _width /= 2;
            _height /= 2;
        }

        _rect = new Rect(0, 0, _width, _width);
        _renderTexture = new RenderTexture(_width, _height, 24);
        _texture = new Texture2D(_width, _width, TextureFormat.RGB24, false);
        _textureShare = new Texture2D(_width, _width, TextureFormat.RGB24, false);
        NotificationSystem.Subscribe(this);
    }

    public static Sprite GetSprite()
    {
        // A new sprite is built only after a capture. Otherwise the previous one is returned,
        // which is null if nothing has been captured yet.
        if (_instance._dirty)
        {
            _instance._dirty = false;
            _instance._sprite = Sprite.Create(_instance._texture, _instance._rect, Vector2.zero);
        }
        return _instance._sprite;
    }

    public void HandleEvent(StartGameEvent p_event)
    {
        // Clearing the dirty flag at game start means a capture that has not been read yet is
        // never turned into a sprite.
        _dirty = false;
        _timer = 0;
    }

    void LateUpdate()
    {

        if (GameController.IsStarted && !GameController.IsGameOver)
        {
            _timer += Time.deltaTime;
        }

        if (_timer > m_frequency)
        {
            _timer = 0;
        }
    }

    public static void CaptureScreenshot(GameObject p_gameObject)
    {
        _instance.StartCoroutine(_instance.Capture(p_gameObject));
    }

    IEnumerator Capture(GameObject p_gameObject)
    {
        yield return new WaitForEndOfFrame();

        Camera camera = p_gameObject.GetComponent<Camera>();

        if (camera != null)
        {
            camera.targetTexture = _renderTexture;
            camera.Render();
            RenderTexture.active = _renderTexture;
            // The y offset centres the square vertically. For 720x1480 it is (1480-720)/2 = 380.
            _textureShare.ReadPixels(new Rect(0, (_height - _width) / 2, _width, _width), 0, 0);
            _textureShare.Apply();
            camera.targetTexture = null;
            RenderTexture.active = null;
            File.WriteAllBytes(FilePath(), _textureShare.EncodeToPNG());
        }
        // The object is destroyed even if it has no Camera.
        Destroy(p_gameObject);
    }

    public static void CaptureScreenshot()
    {
        var oldMask = Camera.main.cullingMask;
        // Hides the UI layer from the main camera for this render only. The mask is restored after
        // the readback.
        Camera.main.cullingMask = ~(1 << LayerMask.NameToLayer("UI"));

        var camera = Camera.main;
        var pos = camera.WorldToScreenPoint(GameplayController.PlayerPosition);
        if(Screen.height > 2000)
        {
            // Halves the player's screen position to match the halved capture size chosen in
            // Start.
            pos /= 2f;
        }
        // Centres the crop on the player and clamps it inside the texture. With 720x1480, a player
        // at y 1300 is 180 px from the top, which is under 360, so y is 760. A player at y 100
        // gives y 0, and a player at y 800 gives y 440.
        int y = (int)pos.y - _width / 2;
        if (_height - pos.y < _width / 2)
        {
            y = _height - _width;
        }
        else if(pos.y <_width/2)
        {
            y = 0;    
        }
        camera.targetTexture = _instance._renderTexture;
        camera.Render();
        RenderTexture.active = _instance._renderTexture;
        _instance._texture.ReadPixels(new Rect(0, y, _width, _width), 0, 0);
        _instance._texture.Apply();
        _instance._dirty = true;
        File.WriteAllBytes(FilePath(), _instance._texture.EncodeToPNG());

        camera.cullingMask = oldMask;
        camera.targetTexture = null;
        RenderTexture.active = null;
    }
}
