/*
 * Draws a character skin either as UI Images or as world SpriteRenderers on top of a mesh body,
 * and animates its face, facing and timed effects. SetSkin has to run first. It clones the two
 * materials, fills the sprite cache from the skin atlas and Resources, then calls UpdateDisplay
 * and UpdateDirection. Most other methods read `_skin`, `_sprites` or the cloned materials. Each
 * frame, Update counts down the blink, flash, stain and ulti timers by writing shader properties
 * on the clones, then reapplies facing from `m_percent`. While `_ulti` is above zero, every part
 * uses its ulti sprite wherever the atlas has one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Bloop;

/// <summary>
/// Event payload pairing an unlock type with a skin id.
/// </summary>
public class NewSkinEvent
{
    public int m_id;
    public SkinUnlockType m_type;

    public NewSkinEvent(SkinUnlockType p_type, int p_id)
    {
        m_type = p_type;
        m_id = p_id;
    }
}
/// <summary>
/// Event payload pairing a skin id with a power index.
/// </summary>
public class NewTokenEvent
{
    public int m_skinId;
    public int m_indexPower;

    public NewTokenEvent(int p_skinId, int p_indexPower)
    {
        m_skinId = p_skinId;
        m_indexPower = p_indexPower;
    }
}
/// <summary>
/// Event payload carrying a chosen skin setting and a collection flag.
/// </summary>
public class SkinSelectionEvent
{
    public bool m_collection;
    public SkinSetting m_setting;

    public SkinSelectionEvent(SkinSetting p_setting, bool p_collection)
    {
        m_setting = p_setting;
        m_collection = p_collection;
    }
}

public class SkinDisplay : MonoBehaviour, ISkinDisplay
{
    /// <summary>
    /// Facing from 0 to 1; below 0.5 the parts are flipped, and UpdateDirection lerps every offset
    /// along it.
    /// </summary>
    [Range(0,1)]
    public float m_percent = 0.75f;
    /// <summary>
    /// Drives the pupil offset separately from the face, so the gaze can differ from the facing.
    /// </summary>
    [Range(0,1)]
    public float m_percentPupil = 0.5f;

    /// <summary>
    /// Indices are fixed by the order of adds in SetSkin: 0 mouth, 1 eye, 2 closed eye, 3 pupil, 4
    /// shared closed pupil, 5 sad mouth; it stays null until the first SetSkin.
    /// </summary>
    List<Sprite> _sprites = null;

    Texture2D _textureBody = null;
    Texture2D _textureBodyUlti = null;

    Sprite _spriteHair = null;
    Sprite _spriteHat = null;
    Sprite _spriteTail = null;
    Sprite _spriteBody = null;
    Sprite _spriteGlasses = null;

    /// <summary>
    /// Ulti variants stay null when the atlas has no such sprite, and the normal sprite is used in
    /// that case.
    /// </summary>
    Sprite _spriteHairUlti = null;
    Sprite _spriteHatUlti = null;
    Sprite _spriteTailUlti = null;
    Sprite _spriteBodyUlti = null;
    Sprite _spriteGlassesUlti = null;
    Sprite _spriteEyesUlti = null;
    Sprite _spriteMouthUlti = null;
    Sprite _spritePupilUlti = null;

    public bool m_UI = false;

    /// <summary>
    /// Scales pixel-sized offsets: 1 in UI, 0.005 in the world, so the mouth range of ±16 becomes
    /// ±0.08 world units.
    /// </summary>
    float _coef = 1f;
    float _coefPupils = 1f;

    bool _sad = false;

    public Animator m_animator;
    public Animator m_laserRingAnimator;

    public MeshRenderer m_meshRenderer;

    public SpriteRenderer m_spriteMouth;
    public List<SpriteRenderer> m_spriteEyes = new List<SpriteRenderer>();
    public List<SpriteRenderer> m_spritePupils = new List<SpriteRenderer>();
    public List<SpriteRenderer> m_spritePupilsClosed = new List<SpriteRenderer>();
    public SpriteRenderer m_spriteGlasses;
    public SpriteRenderer m_spriteHat;
    public SpriteRenderer m_spriteHair;
    public SpriteRenderer m_spriteTail;

    public Image m_imageBody;
    public Image m_imageMouth;
    public List<Image> m_imageEyes = new List<Image>();
    public List<Image> m_imagePupils = new List<Image>();
    public List<Image> m_imagePupilsClosed = new List<Image>();
    public Image m_imageGlasses;
    public Image m_imageHat;
    public Image m_imageHair;
    public Image m_imageTail;

    public Transform m_mouth;
    public Transform m_eyes;
    public Transform m_pupils;
    public Transform m_hair;
    public Transform m_tail;

    bool _eyesClosed = false;

    /// <summary>
    /// Scratch vectors reused by UpdateDirection for positions, scales and rotation.
    /// </summary>
    Vector3 pos;
    Vector3 rot;
    /// <summary>
    /// Only x is ever written, so the body texture scrolls horizontally and y stays 0.
    /// </summary>
    Vector2 _offset;

    SkinSetting _skin = null;

    public GameObject m_playerDisplayPrefab;
    Transform _playerDisplay;

    public GameObject m_opponentDisplayPrefab;
    Transform _opponentDisplay;

    Transform _transform;
    public Material m_matAdd;
    public Material m_matBody;

    public GameObject m_shield;
    public GameObject m_laserRing;
    public GameObject m_laserRingUlti;

    public Animation m_animationFlash;

    /// <summary>
    /// Per-instance clones of the assigned materials, so shader changes here do not reach other
    /// objects using the assets.
    /// </summary>
    Material _matAdd = null;
    Material _matBody = null;

    bool _blink = false;
    /// <summary>
    /// Seconds of flash left; the same value is written as the add amount, so a flash fades from 1
    /// to 0 over one second.
    /// </summary>
    float _flash = 0f;
    Color _color = Color.white;
    /// <summary>
    /// Seconds of stain left; the detail amount is clamped to 1, so the stain only fades during its
    /// last second.
    /// </summary>
    float _stain = 0f;

    bool _initState = false;
    /// <summary>
    /// Stays -1 until SetState picks an animation; Update pushes it to the animator every frame.
    /// </summary>
    int _animationID = -1;

    /// <summary>
    /// Seconds of ulti left; any value of zero or below means inactive.
    /// </summary>
    float _ulti = -1;
    ParticleSystem _particleUlti;

    void Awake()
    {
        // UI layouts use pixel units, world layouts use small unit scales.
        _coef = m_UI?1f:0.005f;
        _coefPupils = m_UI?1f:0.01f;

        _transform = transform;
    }

    public void OpenEyes()
    {
        _eyesClosed = false;
        UpdateEyes();
    }

    public void CloseEyes()
    {
        _eyesClosed = true;
        UpdateEyes();
    }

    /// <summary>
    /// Ulti eyes override the closed state: `closed` is true only when no ulti eye sprite is in
    /// use. So CloseEyes during an ulti with an eye_ulti sprite keeps the ulti eyes and visible
    /// pupils.
    /// </summary>
    void UpdateEyes()
    {
        if (_skin.m_disableEyes)
        {
            m_eyes.gameObject.SetActive(false);
        }
        else
        {
            m_eyes.gameObject.SetActive(true);
            bool closed = _eyesClosed && (_ulti <= 0 || _spriteEyesUlti == null);
            bool ulti = _ulti > 0 && _spriteEyesUlti != null;

            for (int a=0;a<m_imageEyes.Count;a++)
            {
                if (ulti)
                {
                    m_imageEyes[a].sprite = _spriteEyesUlti;
                }
                else if (closed)
                {
                    m_imageEyes[a].sprite = _sprites[2];
                }
                else
                {
                    m_imageEyes[a].sprite = _sprites[1];
                }

                // Only UI eyes take the tint; SpriteRenderer eyes keep their own color.
                m_imageEyes[a].color = _color;
            }
            for (int a = 0; a < m_spriteEyes.Count; a++)
            {
                if (ulti)
                {
                    m_spriteEyes[a].sprite = _spriteEyesUlti;
                }
                else if (closed)
                {
                    m_spriteEyes[a].sprite = _sprites[2];
                }
                else
                {
                    m_spriteEyes[a].sprite = _sprites[1];
                }
            }

            for (int a=0;a<m_imagePupils.Count;a++)
            {
                m_imagePupils[a].gameObject.SetActive(!closed);
                m_imagePupils[a].color = _color;
            }
            for (int a = 0; a < m_spritePupils.Count; a++)
            {
                m_spritePupils[a].gameObject.SetActive(!closed);
            }

            for (int a=0;a<m_imagePupilsClosed.Count;a++)
            {
                m_imagePupilsClosed[a].gameObject.SetActive(closed);
                m_imagePupilsClosed[a].color = _color;
            }
            for (int a = 0; a < m_spritePupilsClosed.Count; a++)
            {
                m_spritePupilsClosed[a].gameObject.SetActive(closed);
            }
        }
    }

    /// <summary>
    /// Mouth priority is ulti sprite, then sad, then normal. SetSad, SetHappy and UpdateDisplay all
    /// route here.
    /// </summary>
    void UpdateMouth()
    {
        bool ulti = _ulti > 0 && _spriteMouthUlti != null;

        if (m_imageMouth != null)
        {
            if (ulti)
            {
                m_imageMouth.sprite = _spriteMouthUlti;
            }
            else if (_sad)
            {
                m_imageMouth.sprite = _sprites[5];
            }
            else
            {
                m_imageMouth.sprite = _sprites[0];
            }
            
            m_imageMouth.color = _color;
        }

        if (m_spriteMouth != null)
        {
            if (ulti)
            {
                m_spriteMouth.sprite = _spriteMouthUlti;
            }
            else if (_sad)
            {
                m_spriteMouth.sprite = _sprites[5];
            }
            else
            {
                m_spriteMouth.sprite = _sprites[0];
            }
        }
    }

    /// <summary>
    /// World renderers are disabled rather than deactivated, and the name displays are deactivated;
    /// UI Images are not touched here.
    /// </summary>
    public void Hide(bool p_hide)
    {
		if (m_meshRenderer != null)
		{
            m_meshRenderer.enabled = !p_hide;
		}
        if (m_spriteMouth != null)
        {
            m_spriteMouth.enabled = !p_hide;
        }
        if (m_spriteGlasses != null)
        {
            m_spriteGlasses.enabled = !p_hide;
        }
        if (m_spriteHat != null)
        {
            m_spriteHat.enabled = !p_hide;
        }
        if (m_spriteHair != null)
        {
            m_spriteHair.enabled = !p_hide;
        }
        if (m_spriteTail != null)
        {
            m_spriteTail.enabled = !p_hide;
        }
        
        for (int a=0;a<m_spriteEyes.Count;a++)
        {
            m_spriteEyes[a].enabled = !p_hide;
        }
        
        for (int a=0;a<m_spritePupilsClosed.Count;a++)
        {
            m_spritePupilsClosed[a].enabled = !p_hide;
        }
        
        for (int a=0;a<m_spritePupils.Count;a++)
        {
            m_spritePupils[a].enabled = !p_hide;
        }

        if (_opponentDisplay != null)
		{
            _opponentDisplay.gameObject.SetActive(!p_hide);
        }

        if (_playerDisplay != null)
        {
            _playerDisplay.gameObject.SetActive(!p_hide);
        }
    }

    /// <summary>
    /// Destroys the previous display first, so at most one exists; Update keeps it on this object's
    /// position.
    /// </summary>
    public void SetPlayerDisplay()
	{
		if (_playerDisplay != null)
        {
            Destroy(_playerDisplay.gameObject);
        }

        _playerDisplay = Instantiate(m_playerDisplayPrefab, transform.position, Quaternion.identity).transform;
    }

    /// <summary>
    /// Passing null only removes the current display. The flag name pads the country id to two
    /// digits, e.g. 7 gives "flag_07".
    /// </summary>
    public void SetOpponentSetting(OpponentSetting p_opponentSetting)
    {
        if (_opponentDisplay != null)
        {
            Destroy(_opponentDisplay.gameObject);
        }

        if (p_opponentSetting != null)
        {
            _opponentDisplay = Instantiate(m_opponentDisplayPrefab,transform.position,Quaternion.identity).transform;
            _opponentDisplay.GetComponentInChildren<Text>().text = p_opponentSetting.m_name;
            _opponentDisplay.GetComponentInChildren<Image>().sprite = Game.Data.m_skinAtlas.GetSprite(string.Format("flag_{0:00}",p_opponentSetting.m_countryId));
        }
    }

    /// <summary>
    /// Worked case at m_percent 0.75: body offset -0.03, mouth x 8·_coef, eyes x 4·_coef, hair x
    /// -4·_coef with a tilt of 4 degrees.
    /// </summary>
    public void UpdateDirection()
	{
		if (_matBody != null)
		{
            // Scrolling the body texture sideways makes the wrapped mesh appear to turn.
            _offset.x = Mathf.Lerp(0.06f,-0.06f,m_percent);
            _matBody.mainTextureOffset = _offset;
		}

		if (m_mouth != null)
        {
            pos = m_mouth.localPosition;
            pos.x = Mathf.Lerp(-16f*_coef,16f*_coef,m_percent);
            m_mouth.localPosition = pos;
            if (m_spriteMouth != null)
            {
                // SpriteRenderers mirror when the face points left.
                m_spriteMouth.flipX = m_percent < 0.5f;
            }

            // UI Image has no flipX, so the transform scale sign is flipped instead.
            if (m_UI)
            {
                pos = m_mouth.localScale;
                pos.x = m_percent >= 0.5f ? 1f : -1f;
                m_mouth.localScale = pos;
            }
        }

        if (m_eyes != null)
        {
            pos = m_eyes.localPosition;
            pos.x = Mathf.Lerp(-8f*_coef,8f*_coef,m_percent);
            m_eyes.localPosition = pos;
        }

        if (m_pupils != null)
        {
            pos = m_pupils.localPosition;
            pos.x = Mathf.Lerp(-8f*_coefPupils,8f*_coefPupils,m_percentPupil);
            m_pupils.localPosition = pos;
        }
		
		if (m_tail != null)
        {
            pos = m_tail.localPosition;
            // Piecewise: from 0.5 to 1 it maps onto -96..-128, and below 0.5 onto 128..96, so the
            // tail jumps sides at 0.5. At 0.75, t is 0.5, giving -112·_coef.
            pos.x = m_percent >= 0.5f? Mathf.Lerp(-96f*_coef,-128f*_coef,m_percent*2f-1f) : Mathf.Lerp(128f*_coef,96f*_coef,m_percent*2f);
            m_tail.localPosition = pos;
            if (m_spriteTail != null)
            {
                m_spriteTail.flipX = m_percent < 0.5f;
            }

            if (m_UI)
            {
                pos = m_tail.localScale;
                pos.x = m_percent >= 0.5f ? 1f : -1f;
                m_tail.localScale = pos;
            }
        }
        
        if (m_hair != null)
        {
            pos = m_hair.localPosition;
            // Hair shifts opposite to the mouth and tilts from -8 to 8 degrees.
            pos.x = Mathf.Lerp(8f*_coef,-8f*_coef,m_percent);
            m_hair.localPosition = pos;
            rot = m_hair.localRotation.eulerAngles;
            rot.z = Mathf.Lerp(-8f,8f,m_percent);
            m_hair.localRotation = Quaternion.Euler(rot);
        }
    }

    /// <summary>
    /// Does nothing when the same skin object is passed again. Clearing `_initState` lets the next
    /// SetState choose a fresh animation.
    /// </summary>
    public void SetSkin(SkinSetting p_skin)
    {
        if (_skin != p_skin)
        {
            _initState = false;

            _skin = p_skin;

            if (m_matAdd != null)
            {
                // The old clone is destroyed before it is replaced, so repeated skin changes do
                // not pile up material instances.
                Destroy(_matAdd);
                _matAdd = Instantiate(m_matAdd);
            }

            if (m_matBody != null)
            {
                Destroy(_matBody);
                _matBody = Instantiate(m_matBody);
            }

            // Materials are assigned before sprites are loaded; UpdateDisplay later writes the
            // body texture onto `_matBody`.
            if (m_meshRenderer != null)
            {
                m_meshRenderer.material = _matBody;
            }

            if (m_imageBody != null)
            {
                m_imageBody.material = _matBody;
            }

            if (m_spriteMouth != null)
            {
                m_spriteMouth.material = _matAdd;
            }

            if (m_spriteGlasses != null)
            {
                m_spriteGlasses.material = _matAdd;
            }

            for (int a=0;a<m_spriteEyes.Count;a++)
            {
                m_spriteEyes[a].material = _matAdd;
            }
            for (int a = 0; a < m_spritePupils.Count; a++)
            {
                m_spritePupils[a].material = _matAdd;
            }
            for (int a = 0; a < m_spritePupilsClosed.Count; a++)
            {
                m_spritePupilsClosed[a].material = _matAdd;
            }
            
            if (m_spriteHair != null)
            {
                m_spriteHair.material = _matAdd;
            }

            if (m_spriteHat != null)
            {
                m_spriteHat.material = _matAdd;
            }

            if (m_spriteTail != null)
            {
                m_spriteTail.material = _matAdd;
            }

            // The list is reused across skins and refilled in a fixed order, because the index
            // meanings depend on it.
            if (_sprites == null)
            {
                _sprites = new List<Sprite>();
            }
            else
            {
                _sprites.Clear();
            }

            // "{0:00}" pads the skin id, e.g. id 3 gives "mouth_03".
            _sprites.Add(Game.Data.m_skinAtlas.GetSprite(string.Format("mouth_{0:00}",_skin.m_id)));
            _sprites.Add(Game.Data.m_skinAtlas.GetSprite(string.Format("eye_{0:00}",_skin.m_id)));
            _sprites.Add(Game.Data.m_skinAtlas.GetSprite(string.Format("eye_closed_{0:00}",_skin.m_id)));
            _sprites.Add(Game.Data.m_skinAtlas.GetSprite(string.Format("pupil_{0:00}",_skin.m_id)));
            // The closed pupil sprite is shared by all skins.
            _sprites.Add(Game.Data.m_skinAtlas.GetSprite("pupil_closed"));
            _sprites.Add(Game.Data.m_skinAtlas.GetSprite(string.Format("mouth_sad_{0:00}",_skin.m_id)));
            
            _spriteGlasses = Game.Data.m_skinAtlas.GetSprite(string.Format("glasses_{0:00}",_skin.m_id));
            _spriteHat = Game.Data.m_skinAtlas.GetSprite(string.Format("hat_{0:00}",_skin.m_id));
            _spriteHair = Game.Data.m_skinAtlas.GetSprite(string.Format("hair_{0:00}",_skin.m_id));
            _spriteTail = Game.Data.m_skinAtlas.GetSprite(string.Format("tail_{0:00}",_skin.m_id));
            _spriteGlassesUlti = Game.Data.m_skinAtlas.GetSprite(string.Format("glasses_ulti_{0:00}",_skin.m_id));
            _spriteHatUlti = Game.Data.m_skinAtlas.GetSprite(string.Format("hat_ulti_{0:00}",_skin.m_id));
            _spriteHairUlti = Game.Data.m_skinAtlas.GetSprite(string.Format("hair_ulti_{0:00}",_skin.m_id));
            _spriteTailUlti = Game.Data.m_skinAtlas.GetSprite(string.Format("tail_ulti_{0:00}",_skin.m_id));
            _spriteMouthUlti = Game.Data.m_skinAtlas.GetSprite(string.Format("mouth_ulti_{0:00}",_skin.m_id));
            _spriteEyesUlti = Game.Data.m_skinAtlas.GetSprite(string.Format("eye_ulti_{0:00}",_skin.m_id));
            _spritePupilUlti = Game.Data.m_skinAtlas.GetSprite(string.Format("pupil_ulti_{0:00}",_skin.m_id));

            // Body art comes from Resources under the same name, as a sprite for UI and a texture
            // for the mesh material.
            _spriteBody = Resources.Load<Sprite>(string.Format("body_{0:00}", _skin.m_id));
            _spriteBodyUlti = Resources.Load<Sprite>(string.Format("body_ulti_{0:00}",_skin.m_id));

            if (m_meshRenderer != null)
            {
                // The textures are loaded only when a mesh body exists to show them.
                _textureBody = Resources.Load<Texture2D>(string.Format("body_{0:00}", _skin.m_id));
                _textureBodyUlti = Resources.Load<Texture2D>(string.Format("body_ulti_{0:00}",_skin.m_id));
            }

            UpdateDisplay();
            UpdateDirection();
        }
    }

    /// <summary>
    /// `p_stain` is the duration in seconds. The random signs pick one of four diagonal detail
    /// offsets (±0.3, ±0.3), and Update fades the amount out.
    /// </summary>
    public void SetStain(float p_stain, StainType p_type)
    {
        _stain = p_stain;

        float signX = UnityEngine.Random.Range(0,2) == 0? 1f : -1f;
        float signY = UnityEngine.Random.Range(0,2) == 0? 1f : -1f;
        _matBody.SetTextureOffset("_DetailTex",new Vector2(0.3f*signX,0.3f*signY));
        _matBody.SetTexture("_DetailTex",p_type == StainType.Poo ? Game.Data.m_stainPoo : Game.Data.m_stainSlime);
        
        SetSad();
    }

    public void SetTintColor(Color p_color)
    {
        _color = p_color;
        UpdateDisplay();
    }

    /// <summary>
    /// Turning blink off zeroes the add amount at once. Turning it on drops any pending flash, so
    /// the flash does not resume after the blink ends.
    /// </summary>
    public void SetBlink(bool p_blink)
    {
        _blink = p_blink;

        if (!p_blink)
        {
            _matAdd.SetFloat("_AddAmount",0f);
            _matBody.SetFloat("_AddAmount",0f);
        }
        else
        {
            _flash = 0f;
        }
    }

    /// <summary>
    /// Each call spawns and plays the skin's particle as a child of the mesh renderer, then swaps
    /// to ulti sprites through UpdateDisplay.
    /// </summary>
    public void SetUlti(float p_ulti)
    {
        _ulti = p_ulti;

        if (_skin.m_particle != null)
        {
            _particleUlti = Instantiate(_skin.m_particle,m_meshRenderer.transform).GetComponent<ParticleSystem>();
            _particleUlti.Play();
        }

        UpdateDisplay();
    }

    /// <summary>
    /// Called by Update when the stain timer runs out; it also restores the normal mouth.
    /// </summary>
    public void EndStain()
    {
        _stain = 0f;
        _matBody.SetFloat("_DetailAmount",0f);
        SetHappy();
    }
    
    void Update()
    {
        // Blink takes precedence over flash. PingPong(Time.time·4, 1) goes from 0 to 1 and back
        // every half second.
        if (_blink)
        {
            float t = Mathf.PingPong(Time.time * 4,1f);
            _matAdd.SetColor("_Color",Color.white);
            _matBody.SetColor("_ColorAdd",Color.white);
            _matAdd.SetFloat("_AddAmount", t);
            _matBody.SetFloat("_AddAmount", t);
        }
        else
        {
            if (_flash > 0f)
            {
                _flash -= Time.deltaTime;
                _matAdd.SetColor("_Color",Color.white);
                _matBody.SetColor("_ColorAdd",Color.white);
                _matAdd.SetFloat("_AddAmount", _flash);
                _matBody.SetFloat("_AddAmount", _flash);
            }
        }

        // The stain counts down in seconds; crossing zero triggers EndStain once.
        if (_stain > 0f)
        {
            _stain -= Time.deltaTime;
            _matBody.SetFloat("_DetailAmount", Mathf.Min(1f,_stain));
            if (_stain <= 0f)
            {
                EndStain();
            }
        }

        // The gradient is sampled with a one-second ping-pong. On expiry the color becomes clear,
        // so the add amount drops to 0 and UpdateDisplay restores the normal sprites.
        if (_ulti > 0f)
        {
            Color color = _skin.m_gradientUlti.Evaluate(Mathf.PingPong(Time.time * 2,1f));
            _ulti -= Time.deltaTime;
            if (_ulti <= 0f)
            {
                color = Color.clear;
                if (_particleUlti != null)
                {
                    _particleUlti.Stop();
                }
                UpdateDisplay();
            }
            _matAdd.SetColor("_Color",color);
            _matBody.SetColor("_ColorAdd",color);
            _matAdd.SetFloat("_AddAmount", color.a);
            _matBody.SetFloat("_AddAmount", color.a);
        }

        // The name displays follow this object because they are instantiated unparented.
        if (_playerDisplay != null)
		{
            _playerDisplay.position = _transform.position;
        }
        if (_opponentDisplay != null)
		{
            _opponentDisplay.position = _transform.position;
        }
		
		// Reapplied every frame so that changes to m_percent animate without extra calls.
		UpdateDirection();

        if (m_animator != null)
        {
            m_animator.SetInteger("Animation",_animationID);
        }
    }

    /// <summary>
    /// Pushes the current skin, ulti state and tint to every bound UI and world part, and ends by
    /// refreshing the eyes.
    /// </summary>
    void UpdateDisplay()
    {
        SetImage(m_imageBody,_spriteBody,_spriteBodyUlti);
        UpdateMouth();

        for (int x=0;x<m_imagePupils.Count;x++)
        {
            SetImage(m_imagePupils[x],_sprites[3],_spritePupilUlti);
        }

        for (int x=0;x<m_imagePupilsClosed.Count;x++)
        {
            m_imagePupilsClosed[x].sprite = _sprites[4];
            m_imagePupilsClosed[x].color = _color;
        }

        SetImage(m_imageHair,_spriteHair,_spriteHairUlti);
        SetImage(m_imageHat,_spriteHat,_spriteHatUlti);
        SetImage(m_imageGlasses,_spriteGlasses,_spriteGlassesUlti);
        SetImage(m_imageTail,_spriteTail,_spriteTailUlti);

        if (m_meshRenderer != null)
        {
            if (_ulti > 0 && _textureBodyUlti != null)
            {
                _matBody.mainTexture = _textureBodyUlti;
            }
            else
            {
                _matBody.mainTexture = _textureBody;
            }
        }
        
        for (int x=0;x<m_spritePupils.Count;x++)
        {
            SetSprite(m_spritePupils[x],_sprites[3],_spritePupilUlti);
        }

        for (int x=0;x<m_spritePupilsClosed.Count;x++)
        {
            m_spritePupilsClosed[x].sprite = _sprites[4];
        }

        SetSprite(m_spriteHat,_spriteHat,_spriteHatUlti);
        SetSprite(m_spriteGlasses,_spriteGlasses,_spriteGlassesUlti);
        SetSprite(m_spriteHair,_spriteHair,_spriteHairUlti);
        SetSprite(m_spriteTail,_spriteTail,_spriteTailUlti);
        UpdateEyes();
    }

    /// <summary>
    /// Visibility depends on the normal sprite only, so a part with just an ulti sprite stays
    /// hidden.
    /// </summary>
    void SetImage(Image p_image, Sprite p_normal, Sprite p_ulti)
    {
        if (p_image != null)
        {
            if (_ulti > 0 && p_ulti != null)
            {
                p_image.sprite = p_ulti;
            }
            else
            {
                p_image.sprite = p_normal;
            }

            p_image.gameObject.SetActive(p_normal != null);
            p_image.color = _color;
        }
    }
    
    /// <summary>
    /// Same selection as SetImage but without tinting, because SpriteRenderers keep their own
    /// color.
    /// </summary>
    void SetSprite(SpriteRenderer p_spriteRenderer, Sprite p_normal, Sprite p_ulti)
    {
        if (p_spriteRenderer != null)
        {
            if (_ulti > 0 && p_ulti != null)
            {
                p_spriteRenderer.sprite = p_ulti;
            }
            else
            {
                p_spriteRenderer.sprite = p_normal;
            }

            p_spriteRenderer.gameObject.SetActive(p_normal != null);
        }
    }

    public void SetSad()
    {
        _sad = true;
        UpdateMouth();
    }

    public void SetHappy()
    {
        _sad = false;
        UpdateMouth();
    }

    /// <summary>
    /// Dropping the shield spawns a pooled effect parented here, one unit forward on z.
    /// </summary>
    public void SetShield(bool p_shield)
    {
        m_shield.SetActive(p_shield);

        if (!p_shield)
        {
            GameObject obj = PoolManager.SpawnObject(Game.Data.m_deathShield);
            obj.transform.SetParent(_transform,false);
            obj.transform.localPosition = Vector3.forward;
        }
    }

    public void SetLaserRing(bool p_laserRing, bool p_ulti)
    {
        m_laserRing.SetActive(p_laserRing);
        m_laserRingUlti.SetActive(p_ulti);
    }

    public void DestroyLaserRing()
    {
        m_laserRingAnimator.CrossFade("Explode",0);
    }

    /// <summary>
    /// Only the first call after SetSkin counts. Idle picks 2 to 5, since the integer Random.Range
    /// excludes its maximum. States other than the three listed leave the id unchanged.
    /// </summary>
    public void SetState(SkinState p_state)
    {
        if (!_initState)
        {
            _initState = true;

            if (p_state == SkinState.Defeat)
            {
                _animationID = 0;
            }
            else if (p_state == SkinState.Victory)
            {
                _animationID = 1;
            }
            else if (p_state == SkinState.Idle)
            {
                _animationID = UnityEngine.Random.Range(2,6);
            }
        }
    }

    /// <summary>
    /// The add-amount flash fades over one second in Update unless blink is active; the optional
    /// animation is rewound so it can restart.
    /// </summary>
    public void Flash()
    {
        _flash = 1f;
        if (m_animationFlash != null)
        {
            m_animationFlash.gameObject.SetActive(true);
            m_animationFlash.Rewind();
            m_animationFlash.Play();
        }
    }

}
