/*
 * InitLevel builds the whole track at once: a random Special1 opening, then weighted random Easy,
 * Normal or Hard patterns that fit the selected environment until their segments cover the race
 * length, then a Special2 closing. One segment mesh is made for the total length, and each
 * pattern's obstacles are spawned from the pool, shifted past the segments already laid, after
 * which its edge offsets are appended to the mesh. Update later drops offsets the camera has
 * passed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Script for dynamic generation of a level.
/// </summary>
public class PatternGenerator : MonoBehaviour
{
    /// <summary>
    /// Singleton
    /// </summary>
    private static PatternGenerator _instance;
    public static float MARGIN_LEFT = 50.0f;

    public MeshFilter m_segmentBorderPrefab;
    public MeshFilter m_segmentPlanPrefab;
    
    private Segment _segment;
    private Camera _camera;

    public PatternData m_data;
    public LevelObjectData m_levelObjectdata;

    public float _easyWeight;
    public float _normalWeight;
    public float _hardWeight;

    /// <summary>
    /// Current Index of segment.
    /// </summary>
    public int CurrentIndex
    {
        get
        {
            // The int cast applies to the sum, so camera x 130 and a SEGMENT_SIZE of 10 give (130
            // + 50) / 10 = 18.
            return (int)(_cameraPosition.x + MARGIN_LEFT) / (int)Segment.SEGMENT_SIZE;
        }
    }

    private Vector3 _cameraPosition;
    /// <summary>
    /// Left edge offsets of the loaded patterns.
    /// </summary>
    private List<float> _edgeLeft;
    private List<Pattern> _patterns;

    /// <summary>
    /// Last index used for generation.
    /// </summary>
    private int _lastIndex;

    /// <summary>
    /// Current Size of the level.
    /// </summary>
    private int _levelSize;

    private float _raceLength;


    private void Awake()
    {
        _instance = this;

        _camera = Camera.main;

        _edgeLeft = new List<float>();
        _patterns = new List<Pattern>();
    }

    public void InitLevel(float p_raceLength)
    {
        // _levelSize and _patterns keep their earlier contents, so a second call extends the
        // previous level.
        _raceLength = p_raceLength;
        LoadLevel();
    }

    private void LoadLevel()
    {
        PatternDifficulty currentDifficulty = PatternDifficulty.Special1;
        List<Pattern> allPattern = m_data.m_patterns.FindAll((Pattern p) => { return p.m_difficulty == currentDifficulty; });
        float weightTotal = _easyWeight + _normalWeight + _hardWeight;
        // The opening and closing picks skip the environment check, and each difficulty needs at
        // least one matching pattern or the indexing throws.
        Pattern currentPattern = allPattern[UnityEngine.Random.Range(0, allPattern.Count)];
        _levelSize += currentPattern.m_edge.m_offsetsLeft.Count;
        _patterns.Add(currentPattern);

        // E.g. race 1000 with SEGMENT_SIZE 10 stops at 100 or more segments; the last pick may
        // overshoot, and Special2 is added on top.
        while(_levelSize * Segment.SEGMENT_SIZE < _raceLength)
        {
            float randomDifficulty = UnityEngine.Random.Range(0.0f, weightTotal);

            // With weights 1, 2 and 1 (total 4), a draw of 0.5 is Easy, 2.9 is Normal and 3.5 is
            // Hard.
            if (randomDifficulty < _easyWeight)
            {
                currentDifficulty = PatternDifficulty.Easy;
            }
            else if (randomDifficulty < _easyWeight + _normalWeight)
            {
                currentDifficulty = PatternDifficulty.Normal;
            }
            else
            {
                currentDifficulty = PatternDifficulty.Hard;
            }

            allPattern = m_data.m_patterns.FindAll((Pattern p) => { return p.m_difficulty == currentDifficulty && p.IsValid(EnvironmentController.SelectedEnvironment); });
            currentPattern = allPattern[UnityEngine.Random.Range(0, allPattern.Count)];
            _levelSize += currentPattern.m_edge.m_offsetsLeft.Count;
            _patterns.Add(currentPattern);
        }

        currentDifficulty = PatternDifficulty.Special2;
        allPattern = m_data.m_patterns.FindAll((Pattern p) => { return p.m_difficulty == currentDifficulty; });
        currentPattern = allPattern[UnityEngine.Random.Range(0, allPattern.Count)];
        _levelSize += currentPattern.m_edge.m_offsetsLeft.Count;
        _patterns.Add(currentPattern);

        // The mesh is created only after every pattern is chosen, because its size is the final
        // _levelSize.
        _segment = SegmentGenerator.CreateSegment(m_segmentBorderPrefab, m_segmentPlanPrefab, _levelSize, transform);
        var environmentData = EnvironmentController.SelectedEnvironmentData;
        _segment.m_meshRendererPlanLeft.material = environmentData.m_materialPlan;
        _segment.m_meshRendererBorderLeft.material = environmentData.m_materialBorder;



        for (int i = 0; i < _patterns.Count; ++i)
        {
            LoadPattern(_patterns[i]);
        }

        SegmentGenerator.GenerateDecorator(ref _segment);
    }

    private void Update()
    {
        _cameraPosition = _camera.transform.position;

        // Trimming happens only when the index advances, one offset per segment passed, and the
        // clamp caps removal at the list's size.
        if(CurrentIndex > _lastIndex)
        {
            _edgeLeft.RemoveRange(0, Mathf.Clamp(CurrentIndex - _lastIndex, 0, _edgeLeft.Count));
            _lastIndex = CurrentIndex;
        }
    }

    private void LoadPattern(Pattern p_pattern)
    {
        for (int i = 0; i < p_pattern.m_elements.Count; ++i)
        {
            PatternElement element = p_pattern.m_elements[i];

            // E.g. with 12 offsets loaded and SEGMENT_SIZE 10, an element at x 3 lands at x 123.
            Vector3 pos = element.m_position + Vector3.right * _edgeLeft.Count * Segment.SEGMENT_SIZE;
            pos.z = element.m_obstacle.m_zOrder;

            GameObject prefab = element.m_obstacle.m_prefab;

            // The first override that matches the selected environment exactly and has a prefab
            // wins; otherwise the base prefab stays.
            for (int j = 0; j < element.m_obstacle.m_overrides.Count; ++j)
            {
                OverrideObstacle overrideData = element.m_obstacle.m_overrides[j];

                if (overrideData.m_environment == EnvironmentController.SelectedEnvironment && overrideData.m_prefab != null)
                {
                    prefab = overrideData.m_prefab;
                    break; 
                }
            }

            var obj = PoolManager.SpawnObject(prefab, pos, Quaternion.Euler(element.m_rotation));
            // This writes into the shared pattern data, so the stored scale keeps z at 1.
            element.m_scale.z = 1;
            obj.transform.localScale = element.m_scale;
        }

        _edgeLeft.AddRange(p_pattern.m_edge.m_offsetsLeft);

        SegmentGenerator.GenerateSegment(_edgeLeft, 0, ref _segment);
    }
}
