/*
 * Drives a computer opponent through a Move component. Start sets up three forward rays of length
 * LineOfSight. On every physics step while the game runs, the opponent may jump at random,
 * refreshes its ray readings, may jump when a ray sees something, and every 21 steps offers its
 * AIPower components a turn in order. SetSkin adds those powers and relies on Awake having created
 * their list. SetStain switches the jump chances, and Update times the stained state back out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class AI : MonoBehaviour
{
    public Move m_move;
    static float LineOfSight = 2.2f;

    private Raycast _raycast;
    private List<float> _distances;
    private int _thresholdRandomJump;
    private int _thresholdJump;
    private float _cooldownStain;
    private SkinSetting _setting;
    private List<AIPower> _aiPowers;
    private int _loopPower;
    private float _lastX;
    private Transform _transform;

    public void SetSkin(SkinSetting p_setting)
    {
        _setting = p_setting;

        if (Bloop.Game.HasPower(Bloop.Game.User.SkinSelected, 0))
        {
            AIPower power = gameObject.AddComponent<AIPower>();
            power.SetPower(_setting.m_powerA);
            _aiPowers.Add(power);
        }
        if (Bloop.Game.User.m_leaguePoint > 25)
        {
            AIPower power = gameObject.AddComponent<AIPower>();
            power.SetPower(_setting.m_powerB);
            _aiPowers.Add(power);
        }
        // The third power needs more than 75 league points and then a roll: at 175 points the
        // chance is Difficulty plus 0.5, which becomes certain once that sum reaches 1.
        if (Bloop.Game.User.m_leaguePoint > 75 && Bloop.Game.Difficulty + Bloop.Game.User.m_leaguePoint / 350.0f > UnityEngine.Random.Range(0.0f, 1.0f))
        {
            AIPower power = gameObject.AddComponent<AIPower>();
            power.SetPower(_setting.m_powerC);
            _aiPowers.Add(power);
        }
        SetStain(false);
    }
    private void Awake()
    {
        _transform = transform;
        _aiPowers = new List<AIPower>();
    }
    public void SetStain(bool p_enable)
    {
        if (p_enable)
        {
            // The stained state lasts 4 seconds; with Random.Range(0, 100) <= threshold, random
            // jumps fire on 51 of 100 rolls and reactive jumps on only 6.
            _cooldownStain = 4.0f;
            _thresholdRandomJump = 50;
            _thresholdJump = 5;
        }
        else
        {
            _thresholdRandomJump = 5;
            // Lerp clamps its factor, so 0 points gives 50, 150 points gives 65, and 300 or more
            // stays at 80.
            _thresholdJump = (int)Mathf.Lerp(50, 80, Bloop.Game.User.m_leaguePoint / 300);
        }
    }
    private void Start()
    {
        _raycast = GetComponent<Raycast>();
        _raycast.Initialize(LineOfSight);

        _distances = new List<float>();
        for (int i = 0; i < 3; i++)
        {
            _distances.Add(1.0f);
        }
    }

    /// <summary>
    /// Maps a distance to 1 minus its share of maxValue: 1.1 of 2.2 gives 0.5, and 0 gives 1.
    /// </summary>
    float Normalise(float value, float maxValue)
    {
        float distance = value / maxValue;

        return 1.0f - distance;
    }
    private void Update()
    {
        if (_cooldownStain > 0.0f)
        {
            _cooldownStain -= Time.deltaTime;
            if (_cooldownStain <= 0.0f)
            {
                SetStain(false);
            }
        }
    }
    private void FixedUpdate()
    {
        if (GameController.IsStarted)
        {
            if (UnityEngine.Random.Range(0, 100) <= _thresholdRandomJump)
            {
                m_move.Jump(false);
            }

            Evaluate();
            for (int i = 0; i < _distances.Count; i++)
            {
                // Readings of exactly 1.0, which is the start value, never trigger a jump.
                if (_distances[i] != 1.0f)
                {
                    if (UnityEngine.Random.Range(0, 100) <= _thresholdJump)
                    {
                        // Requiring more than one unit of travel since the last reactive jump, and
                        // updating _lastX here, allows at most one reactive jump per step and
                        // spaces them out.
                        if (Mathf.Abs(_lastX - _transform.position.x) > 1.0f)
                        {
                            _lastX = _transform.position.x;
                            m_move.Jump(false);
                        }
                    }
                }
            }

            // The counter is reset and then incremented to 1, so powers get a turn every 21 steps;
            // the first power whose Evaluate returns true ends the round.
            if (_loopPower > 20)
            {
                _loopPower = 0;

                for (int i = 0; i < _aiPowers.Count; i++)
                {
                    if (_aiPowers[i].Evaluate())
                    {
                        break;
                    }
                }
            }
            _loopPower++;
        }
    }

    private void Evaluate()
    {
        _raycast.UpdateRays(LineOfSight);

        _distances[0] = Normalise(_raycast.GetDistance(Raycast.Direction.Right), LineOfSight);
        _distances[1] = Normalise(_raycast.GetDistance(Raycast.Direction.DownRight), LineOfSight);
        _distances[2] = Normalise(_raycast.GetDistance(Raycast.Direction.UpRight), LineOfSight);
    }
}
