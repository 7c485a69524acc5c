/*
 * Drives a set of ParticleSystems as one effect: beginning clears each system and replays it with
 * emission on, and finishing stops them and restores the saved scale.
 */
using UnityEngine;

public class ParticleSystemInstance : EffectInstance
{
    public ParticleSystem[] _particles;

    public override void BeginEffect()
    {
        // A repeated begin while the effect is running does nothing.
        if (effectStarted)
            return;
        effectStarted = true;
        base.BeginEffect();

        for (int i = 0; i < _particles.Length; i++)
        {
            ParticleSystem particle = _particles[i];
            particle.Clear();
            particle.enableEmission = true;
            particle.startDelay = 0.001f;
            particle.Play();
        }
    }

    public override void FinishEffect(bool force)
    {
        // With _considerForce set, only a forced finish stops the particles; a non-forced
        // StopEffect call is ignored.
        if (_considerForce && !force)
            return;
        effectStarted = false;
        myTransform.localScale = _localScale;
        for (int i = 0; i < _particles.Length; i++)
        {
            ParticleSystem particle = _particles[i];
            particle.Stop();
            particle.enableEmission = false;
        }
    }

}
