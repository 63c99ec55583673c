/*
 * Turns emission on every listed particle system on or off together with this component's enabled
 * state, and reports its category as Effects.
 */
using UnityEngine;

public class ModelEffects : ModelDecoration
{
    public ParticleSystem[] particleSystems;

    public override ModelDecorationCategory Category
    {
        get { return ModelDecorationCategory.Effects; }
    }

    void OnEnable()
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            // emission is a module struct, but setting enabled on this copy still changes the
            // particle system.
            var emit = particleSystems[i].emission;
            emit.enabled = true;
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            var emit = particleSystems[i].emission;
            emit.enabled = false;
        }
    }
}
