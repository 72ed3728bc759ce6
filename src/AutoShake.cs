/*
 * Shakes the object's local position at random intervals through iTween, counting a cooldown down
 * each frame and starting a new shake once it drops below zero.
 */
using UnityEngine;
using System.Collections;

public class AutoShake : MonoBehaviour
{
    public float m_minShakeX;
    public float m_maxShakeX;
    public float m_minShakeY;
    public float m_maxShakeY;
    public float m_timeShake;
    public float m_minCooldown;
    public float m_maxCooldown;

    private float _cooldown;

    private void Start()
    {
        ResetCooldown();
    }

    private void Update ()
    {
        if(_cooldown < 0f)
        {
            Shake();
        }
        else
        {
            _cooldown -= Time.deltaTime;
        }
    }

    private void Shake ()
    {
        Hashtable shakePostionAttributes = new Hashtable();

        shakePostionAttributes.Add("x", Random.Range(m_minShakeX, m_maxShakeX));
        shakePostionAttributes.Add("y", Random.Range(m_minShakeY, m_maxShakeY));
        shakePostionAttributes.Add("time", m_timeShake);
        shakePostionAttributes.Add("islocal", true);

        iTween.ShakePosition(gameObject, shakePostionAttributes);
        ResetCooldown();
    }

    private void ResetCooldown ()
    {
        // The shake time is included so the wait is counted from the start of the shake; e.g. time
        // 0.5 and a cooldown range of 1 to 2 put the next shake 1.5 to 2.5 seconds later.
        _cooldown = m_timeShake + Random.Range(m_minCooldown, m_maxCooldown);
    }
}
