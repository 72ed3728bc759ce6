/*
 * Turns a particle system's emission on and off; with m_autoDisableEmit above zero, each Emit
 * restarts a countdown that switches emission off after that many seconds, so repeated calls
 * extend the burst.
 */
using UnityEngine;

public class ParticleEmitterControler : MonoBehaviour
{
    public ParticleSystem m_particleSystem;
    public float m_autoDisableEmit;

    private float _cooldownDisable;

    public void Emit()
    {
        ParticleSystem.EmissionModule emiter = m_particleSystem.emission;
        emiter.enabled = true;

        if (m_autoDisableEmit > 0)
        {
            _cooldownDisable = m_autoDisableEmit;
        }
    }

    public void StopEmit()
    {
        ParticleSystem.EmissionModule emiter = m_particleSystem.emission;
        emiter.enabled = false;
    }

    private void Update()
    {
        if (_cooldownDisable > 0)
        {
            _cooldownDisable -= Time.deltaTime;

            if (_cooldownDisable <= 0)
            {
                StopEmit();
            }
        }
    }
}
