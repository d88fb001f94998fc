using UnityEngine;

/// <summary>
/// Adds some extension methods to the ParticleSystem class.
/// </summary>
public static class ParticleSystemExtension
{
    /// <summary>
    /// Set the emission on/off for a particle system.
    /// </summary>
    public static void EnableEmission(this ParticleSystem particleSystem, bool enabled)
    {
        // The module is a struct handle, but its setters write through to the particle system.
        ParticleSystem.EmissionModule emission = particleSystem.emission;
        emission.enabled = enabled;
    }
    /// <summary>
    /// Returns the emissions per second.
    /// </summary>
    public static float GetEmissionRate(this ParticleSystem particleSystem)
    {
        // Reads only the upper bound; a ranged rate's minimum is ignored.
        return particleSystem.emission.rate.constantMax;
    }
    /// <summary>
    /// Set the emissions per second.
    /// </summary>
    public static void SetEmissionRate(this ParticleSystem particleSystem, float emissionRate)
    {
        ParticleSystem.EmissionModule emission = particleSystem.emission;
		// MinMaxCurve is a struct, so the edited copy has no effect until it is assigned back to
		// emission.rate.
		ParticleSystem.MinMaxCurve curve = emission.rate;
		curve.constantMax = emissionRate;
		emission.rate = curve;
    }
    /// <summary>
    /// Set the emissions per second with a range.
    /// </summary>
    public static void SetEmissionRate(this ParticleSystem particleSystem, float emissionRate1, float emissionRate2)
    {
        ParticleSystem.EmissionModule emission = particleSystem.emission;
		ParticleSystem.MinMaxCurve curve = emission.rate;
		// The curve's mode is left as it is; both bounds take effect only if it already uses two
		// constants.
		curve.constantMin = emissionRate1;
		curve.constantMax = emissionRate2;
		emission.rate = curve;
	}
}
