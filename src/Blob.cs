/*
 * Builds a squishy blob from a ring of child rigidbodies and renders it as a grid mesh that bends
 * with them. The ring points have circle colliders and springs to the root and to their two
 * neighbours. Each grid vertex and attach point stores inverse-distance weights and rest offsets
 * to every ring point, so FixedUpdate can rebuild the mesh from where the points have moved. Init
 * must run before the first FixedUpdate, because it allocates every array used there. Update
 * counts down timers for eye closing, respawn, invincibility, the kill component, the shield and
 * the laser ring; collisions on ring points are forwarded back to HandleCollision2D.
 */
using System.Collections.Generic;
using UnityEngine;

public class Blob : MonoBehaviour, IForwardCollision2D {
    public SkinSetting m_setting;
    public OpponentSetting m_opponentSetting;
    public AudioSource m_audioSource;
    public int m_width = 6;
    public int m_height = 6;
    public int m_referencePointsCount = 6;
    public float m_referencePointRadius = 0.25f;
    public float m_springFrequency = 5.0f;
    public float m_springDampingRatio = 0.75f;
    public float m_mappingDetail = 3.0f;

    public PhysicsMaterial2D m_physicsMaterial;
    public MeshFilter m_meshFilter;
    public List<Transform> m_attachPoints;
    public GameObject m_prefabImpact;
    public bool m_player;

    public SkinSetting m_skinSetting;
    public SkinDisplay m_display;
    public GameObject m_bubbles;

    private float _size = 1.0f;
    private Transform _transform;
    private int _referencePointLayer;
    private Transform[] _referencePoints;
    private int _vertexCount;
    private Vector3[] _vertices;
    private Vector3[] _verticesAttachPoints;
    private int[] _triangles;
    private Vector2[] _uv;
    private Vector3[,] _offsets;
    private Vector3[,] _offsetAttachPoints;
    /// <summary>
    /// Per vertex, one weight for each ring point; each row is normalised to sum to 1 in
    /// MapVerticesToReferencePoints.
    /// </summary>
    private float[,] _weights;
    private float[,] _weightsAttachPoints;
    private Rigidbody2D _rigidbody;
    private Move _move;
    /// <summary>
    /// Seconds until a killed blob gets physics and display back; set by Kill.
    /// </summary>
    private float _resetTimer;
    /// <summary>
    /// Blocks repeated impact effects for 0.25 s after each hit; the eyes reopen when it runs out.
    /// </summary>
    private float _impactCooldown;
    private Vector3 _impact;
    /// <summary>
    /// Fixed buffer of 10 reused by GetContacts to avoid allocating on every collision.
    /// </summary>
    private ContactPoint2D[] _contactPoints;

    // Outside state
    private bool _killed;
    private float _invincibility;
    private float _killer;
    private float _shield;
    private float _laserRing;

    // Race
    public bool m_raceFinish;

    // Properties
    public bool Invincibility {
        get {
            // True while the invincibility timer is positive or after the race is finished.
            return _invincibility > 0 || m_raceFinish;
        }
    }
    public bool Killed { get { return _killed; } }
    public bool HasShield { get { return _shield > 0; } }
    public bool HasLaserRing { get { return _laserRing > 0; } }

    // Unity methods
    void Awake() {
        // Underwater levels give every blob a bubbles child that follows it.
        if (EnvironmentController.SelectedEnvironment == LevelEnvironment.Underwater) {
            Instantiate(m_bubbles, transform, false);
        }

        // A skin set in the inspector starts the blob right away; otherwise Init has to be called
        // from outside before the blob can update.
        if (m_skinSetting != null) {
            Init(m_skinSetting);
        }
    }

    public void Init(SkinSetting p_setting, OpponentSetting p_opponentSetting = null) {
        m_setting = p_setting;
        m_opponentSetting = p_opponentSetting;
        if(m_opponentSetting != null) {
            m_display.SetOpponentSetting(m_opponentSetting);
        }
        m_skinSetting = p_setting;
        m_display.SetSkin(p_setting);
        
        _transform = transform;
        _contactPoints = new ContactPoint2D[10];

        // The root rigidbody must be fetched before InitMesh, because every ring point copies its
        // interpolation, gravity, mass and drag.
        _rigidbody = GetComponent<Rigidbody2D>();
        _move = GetComponent<Move>();
        // Scales the ring collider radius: with radius 0.25 and local scale 1 each collider gets
        // 0.25 × 1 × 1.25 = 0.3125.
        _size = 1.25f;
        

        if (_move != null) {
            // Move receives the root body here and each ring body in CreateReferencePoints, so
            // movement acts on the whole blob.
            _move.AddRigidbody(_rigidbody);
        }

        InitMesh();
    }

    // Class methods
    private void InitMesh() {
        // The order matters: the mesh has to exist before its vertices can be weighted against the
        // ring points' rest positions.
        CreateReferencePoints();
        CreateMesh();
        MapVerticesToReferencePoints();
    }

    // ref points
    private void CreateReferencePoints() {
        _referencePointLayer = LayerMask.NameToLayer("Softbody");
        _referencePoints = new Transform[m_referencePointsCount];
        // Points sit just inside a unit-wide body. With radius 0.25 the centre of each one is 0.25
        // from the root, so its collider reaches the edge at 0.5.
        Vector3 relativePoint = (0.5f - m_referencePointRadius) * Vector3.up;
        float deltaAngle = 360f / m_referencePointsCount;

        // Create reference points
        for (int i = 0; i < m_referencePointsCount; i++) {
            GameObject gOReferencePoint = new GameObject();
            gOReferencePoint.tag = gameObject.tag;
            gOReferencePoint.layer = _referencePointLayer;
            _referencePoints[i] = gOReferencePoint.transform;
            _referencePoints[i].parent = _transform;

            // With 6 points the step is 60°, and point 1 gets angle 0, so it sits straight above
            // the root; the others follow 60° apart around it.
            Quaternion quaternion = Quaternion.AngleAxis(deltaAngle * (i - 1), Vector3.back);
            _referencePoints[i].localPosition = quaternion * relativePoint;

            // add Rigidbody2D
            Rigidbody2D halo = gOReferencePoint.AddComponent<Rigidbody2D>();
            halo.sharedMaterial = m_physicsMaterial;
            halo.interpolation = _rigidbody.interpolation;
            halo.collisionDetectionMode = _rigidbody.collisionDetectionMode;
            halo.gravityScale = _rigidbody.gravityScale;
            halo.mass = _rigidbody.mass;
            halo.drag = _rigidbody.drag;
            
            if (_move != null) {
                _move.AddRigidbody(halo);
            }

            // Collisions land on the ring colliders, not on the root, so each point forwards them
            // to this blob.
            ForwardCollision forwardCollision = gOReferencePoint.AddComponent<ForwardCollision>();
            forwardCollision.SetForward(this);

            // add CircleCollider2D
            CircleCollider2D collider = gOReferencePoint.AddComponent<CircleCollider2D>();
            collider.radius = m_referencePointRadius * transform.localScale.x * _size;

            if (m_physicsMaterial != null) {
                collider.sharedMaterial = m_physicsMaterial;
            }

            // connect to the root point
            AttachWithSpringJoint(_referencePoints[i], _transform);
        }

        // connect reference points to each other
        for (int i = 0; i < m_referencePointsCount; i++) {
            // The ring wraps around, so with 6 points point 0 links to 5 and 1, and point 5 links
            // to 4 and 0.
            AttachWithSpringJoint(_referencePoints[i], _referencePoints[Loop(i - 1, m_referencePointsCount)]);
            AttachWithSpringJoint(_referencePoints[i], _referencePoints[Loop(i + 1, m_referencePointsCount)]);
        }

        IgnoreCollisionsBetweenReferencePoints();
    }

    /// <summary>
    /// Wraps an index by one lap in either direction: Loop(-1, 6) gives 5 and Loop(6, 6) gives 0;
    /// values below -p_maxValue are not wrapped.
    /// </summary>
    private int Loop(int p_value, int p_maxValue) {
        if (p_value < 0) {
            return p_maxValue + p_value;
        }
        return p_value % p_maxValue;
    }

    private void AttachWithSpringJoint(Transform referencePoint, Transform connected) {
        SpringJoint2D jointHalo = referencePoint.gameObject.AddComponent<SpringJoint2D>();
        jointHalo.connectedBody = connected.GetComponent<Rigidbody2D>();
        // Records the rest offset between the two bodies at creation. With distance 0, the spring
        // pulls the point back to that offset, so the blob springs back to its shape after it
        // deforms.
        jointHalo.connectedAnchor = LocalPosition(referencePoint) - LocalPosition(connected);
        jointHalo.distance = 0;
        jointHalo.dampingRatio = m_springDampingRatio;
        jointHalo.frequency = m_springFrequency;
    }

    private void IgnoreCollisionsBetweenReferencePoints() {
        for (int i = 0; i < m_referencePointsCount; i++) {
            // Pairs are visited once each, starting from j = i, so the ring colliders pass through
            // one another and only the springs keep them apart.
            for (int j = i; j < m_referencePointsCount; j++) {
                CircleCollider2D haloA =
                    _referencePoints[i].gameObject.GetComponent<CircleCollider2D>();
                CircleCollider2D haloB =
                    _referencePoints[j].gameObject.GetComponent<CircleCollider2D>();
                Physics2D.IgnoreCollision(haloA, haloB, true);
            }
        }
    }

    private void CreateMesh() {
        // A 6×6 grid has 7×7 = 49 vertices and 6×6×6 = 216 triangle indices, which is two
        // triangles per cell.
        _vertexCount = (m_width + 1) * (m_height + 1);
        int trianglesCount = m_width * m_height * 6;
        _vertices = new Vector3[_vertexCount];
        _verticesAttachPoints = new Vector3[m_attachPoints.Count];
        _triangles = new int[trianglesCount];
        _uv = new Vector2[_vertexCount];

        int i;
        for (int y = 0; y <= m_height; ++y) {
            for (int x = 0; x <= m_width; ++x) {
                int vertex = (m_width + 1) * y + x;

                // Vertices span -0.5 to 0.5 in both axes, centred on the root, so the mesh fills
                // the same unit square the ring sits in.
                _vertices[vertex] = new Vector3((float)x / m_width - 0.5f,
                                                (float)y / m_height - 0.5f, 0);
                _uv[vertex] = new Vector2((float)x / m_width, (float)y / m_height);

                if (x < m_width && y < m_height) {
                    // Each cell owns six index slots. Cell (0,0) of a 6-wide grid writes triangles
                    // 0,7,8 and 0,8,1 into slots 0–5.
                    i = 3 * (2 * m_width * y + 2 * x);
                    _triangles[i] = vertex;
                    _triangles[++i] = vertex + m_width + 1;
                    _triangles[++i] = vertex + m_width + 2;
                    _triangles[++i] = vertex;
                    _triangles[++i] = vertex + m_width + 2;
                    _triangles[++i] = vertex + 1;
                }
            }
        }

        // Add attachPoints
        for (int j = 0; j < m_attachPoints.Count; j++) {
            // Attach points are deformed like vertices, starting from their authored local
            // positions.
            _verticesAttachPoints[j] = m_attachPoints[j].localPosition;
        }

        // Uses the filter's own mesh instance, which UpdateVertexPositions rewrites every physics
        // step.
        Mesh mesh = m_meshFilter.mesh;
        mesh.vertices = _vertices;
        mesh.uv = _uv;
        mesh.triangles = _triangles;
    }

    private void MapVerticesToReferencePoints() {
        // Create coordinate mappings
        _offsetAttachPoints = new Vector3[m_attachPoints.Count, m_referencePointsCount];
        _offsets = new Vector3[_vertexCount, m_referencePointsCount];
        _weights = new float[_vertexCount, m_referencePointsCount];
        _weightsAttachPoints = new float[m_attachPoints.Count, m_referencePointsCount];

        for (int i = 0; i < _vertexCount; i++) {
            float totalWeight = 0;
            // Create offsets and weights
            for (int j = 0; j < m_referencePointsCount; j++) {
                _offsets[i, j] = _vertices[i] - LocalPosition(_referencePoints[j]);
                // Inverse-distance weighting with power m_mappingDetail. At power 3, a ring point
                // 0.5 away weighs 8 and one 1.0 away weighs 1, so the nearest points dominate.
                _weights[i, j] = 1.0f / Mathf.Pow(_offsets[i, j].magnitude, m_mappingDetail);
                totalWeight += _weights[i, j];
            }

            // normalize weights
            for (int j = 0; j < m_referencePointsCount; j++) {
                // After normalising, the weighted sum of ring positions plus offsets gives back
                // the rest position while nothing has moved.
                _weights[i, j] /= totalWeight;
            }
        }

        for (int i = 0; i < m_attachPoints.Count; i++) {
            float totalWeight = 0;
            // Create offsets and weights
            for (int j = 0; j < m_referencePointsCount; j++) {
                _offsetAttachPoints[i, j] =
                    _verticesAttachPoints[i] - LocalPosition(_referencePoints[j]);
                _weightsAttachPoints[i, j] =
                    1.0f / Mathf.Pow(_offsetAttachPoints[i, j].magnitude, m_mappingDetail);
                totalWeight += _weightsAttachPoints[i, j];
            }

            for (int j = 0; j < m_referencePointsCount; j++) {
                _weightsAttachPoints[i, j] /= totalWeight;
            }
        }
    }

    // State methods
    public void Kill(float p_timer) {
        // A blob that is already dead, invincible or shielded ignores the kill.
        if (_killed || _invincibility > 0 || _shield > 0) {
            return;
        }

        // Losing the laser ring comes first, so it is gone from both timer and display before the
        // death effects start.
        DestroyLaserRing();

        _killed = true;
        NotificationSystem.Publish(new KilledEvent(this));

        // Reset position and disable
        GameObject goDeath = PoolManager.SpawnObject(Bloop.Game.Data.m_deathBlob,
                                                     _transform.position,
                                                     Quaternion.identity);
        goDeath.GetComponent<DeathFx>().SetSkin(m_skinSetting);

        m_display.Hide(true);

        // Respawns one unit back and high above the track. Physics is off until _resetTimer runs
        // out in Update.
        Vector3 goal = _transform.position;
        goal.x--;
        goal.y = 15f;
        _resetTimer = p_timer;
        // Invincibility outlasts the dead time by 4 s. With p_timer 2, the blob comes back after 2
        // s and blinks until 6 s.
        _invincibility = p_timer + 4f;
        m_display.SetBlink(true);
        m_display.EndStain();

        _move.TeleportTo(goal);
        _move.EnablePhysics(false);
        _move.SetSlowdown(0f);
    }

    public void SetInvincibility(float p_timer) {
        _invincibility = p_timer;
        m_display.SetBlink(true);
        m_display.EndStain();
        // Any slowdown is cleared along with the stain effect when invincibility starts.
        _move.SetSlowdown(0f);
    }

    public void SetShield(float p_timer) {
        _shield = p_timer;
        m_display.SetShield(true);

        AudioSystem.PlaySFX("PowerAppear", m_audioSource);
    }

    public void SetLaserRing(float p_timer, bool p_ulti) {
        _laserRing = p_timer;
        m_display.SetLaserRing(true, p_ulti);

        AudioSystem.PlaySFX("PowerAppear", m_audioSource);
    }

    public void DestroyShield() {
        _shield = 0f;
        // A broken shield leaves one second of blinking invincibility, so a hit that removed it
        // can't kill straight after.
        _invincibility = 1f;
        m_display.SetBlink(true);
        m_display.SetShield(false);
    }

    public void DestroyLaserRing() {
        _laserRing = 0f;
        m_display.SetLaserRing(false, false);
    }

    // Unity lifecycle
    private void FixedUpdate() {
        // The mesh follows the physics bodies, so it is rebuilt on the physics step and not each
        // frame.
        UpdateVertexPositions();
    }

    private void Update() {
        if (_impactCooldown > 0) {
            _impactCooldown -= Time.deltaTime;
            if (_impactCooldown <= 0f) {
                // Re-open eyes
                m_display.OpenEyes();
            }
        }

        if (_resetTimer > 0) {
            _resetTimer -= Time.deltaTime;
            // Respawn: physics and display come back once the dead time has passed.
            if (_resetTimer < 0) {
                _killed = false;
                _move.EnablePhysics(true);
                m_display.Hide(false);
            }
        }

        if (_invincibility > 0) {
            _invincibility -= Time.deltaTime;
            if (_invincibility < 0) {
                m_display.SetBlink(false);
            }
        }

        if (_killer > 0) {
            _killer -= Time.deltaTime;
            // When the killer time runs out, the Kill component added by SetKiller is removed.
            if (_killer < 0) {
                Kill l_kill = gameObject.GetComponent<Kill>();

                if (l_kill != null) {
                    Destroy(l_kill);
                }
            }
        }

        if (_shield > 0) {
            _shield -= Time.deltaTime;
            if (_shield < 0) {
                DestroyShield();
            }
        }

        if (_laserRing > 0) {
            // Fires once, on the frame the timer crosses 0.5 s left. Going from 0.6 to 0.43
            // triggers it, so the display's closing effect can play before the ring is fully
            // removed.
            if (_laserRing > 0.5f && _laserRing - Time.deltaTime <= 0.5f) {
                m_display.DestroyLaserRing();
            }

            _laserRing -= Time.deltaTime;
            if (_laserRing < 0) {
                DestroyLaserRing();
            }
        }
    }

    private void UpdateVertexPositions() {
        for (int i = 0; i < _vertexCount; i++) {
            _vertices[i] = Vector3.zero;
        }

        for (int i = 0; i < m_attachPoints.Count; i++) {
            _verticesAttachPoints[i] = Vector3.zero;
        }

        for (int i = 0; i < m_referencePointsCount; i++) {
            // Each vertex is the weighted sum of the ring points' current positions plus their
            // stored rest offsets; z is left at 0.
            Vector3 v = _referencePoints[i].localPosition;
            for (int j = 0; j < _vertexCount; j++) {
                _vertices[j].x += _weights[j, i] * (v.x + _offsets[j, i].x);
                _vertices[j].y += _weights[j, i] * (v.y + _offsets[j, i].y);
            }
            for (int j = 0; j < m_attachPoints.Count; j++) {
                _verticesAttachPoints[j].x +=
                    _weightsAttachPoints[j, i] * (v.x + _offsetAttachPoints[j, i].x);
                _verticesAttachPoints[j].y +=
                    _weightsAttachPoints[j, i] * (v.y + _offsetAttachPoints[j, i].y);
            }
        }

        for (int i = 0; i < m_attachPoints.Count; i++) {
            m_attachPoints[i].localPosition = _verticesAttachPoints[i];
        }

        m_meshFilter.mesh.vertices = _vertices;
        // Bounds are recomputed so culling follows the deformed shape and not the original square.
        m_meshFilter.mesh.RecalculateBounds();
    }

    // Util
    private Vector3 LocalPosition(Transform p_obj) {
        // Converts a world position into the root's local space, where the mesh and all offsets
        // are expressed.
        return _transform.InverseTransformPoint(p_obj.position);
    }

    public void HandleCollision2D(Collision2D collision) {
        if (collision.GetContacts(_contactPoints) > 0 && _impactCooldown <= 0) {
            // Only the first contact is checked, and only impulses above 1.5 count as hits; the
            // 0.25 s cooldown from Impact stops one bump from firing several times.
            if (_contactPoints[0].normalImpulse > 1.5f) {
                _impact = _contactPoints[0].point;
                // The impact effect is spawned at z 0.5.
                _impact.z = 0.5f;
                PoolManager.SpawnObject(m_prefabImpact, _impact, Quaternion.identity);
                Impact();

                AudioSystem.PlaySFX("Hit", m_audioSource);
            }
        }
    }

    public void SetKiller(float p_killer) {
        _killer = p_killer;
        // Repeated calls only refresh the timer; the Kill component is added once and linked back
        // to this blob.
        Kill l_kill = gameObject.GetComponent<Kill>();
        if (l_kill == null) {
            l_kill = gameObject.AddComponent<Kill>();
            l_kill.m_sender = this;
        }
    }

    public void Impact() {
        _impactCooldown = 0.25f;
        m_display.CloseEyes();
    }

    public void SetUlti(float p_ulti) {
        m_display.SetUlti(p_ulti);
        AudioSystem.PlaySFXLoop("EpicMode", m_audioSource);
        if (m_player) {
            AudioSystem.PauseMusic();
        }
        // StopUlti is called by name after p_ulti seconds. It resumes music for any blob and stops
        // everything on the shared audio source.
        Invoke("StopUlti", p_ulti);
    }

    private void StopUlti() {
        AudioSystem.ResumeMusic();
        m_audioSource.Stop();
    }
}
