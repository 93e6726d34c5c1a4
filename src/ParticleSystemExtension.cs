/*
 * Extension methods that switch a particle system's emission on or off and read or set its
 * constant emission rate.
 */
using UnityEngine;

public static class ParticleSystemExtension {

    public static void EnableEmission(this ParticleSystem particleSystem, bool enabled)
	{
		// The module is a struct view onto the system, so setting a field on this local copy still
		// updates the system.
		ParticleSystem.EmissionModule emission = particleSystem.emission;
		emission.enabled = enabled;
	}

	public static float GetEmissionRate(this ParticleSystem particleSystem)
	{
		return particleSystem.emission.rate.constantMax;
	}

	public static void SetEmissionRate(this ParticleSystem particleSystem, float emissionRate)
	{
		ParticleSystem.EmissionModule emission = particleSystem.emission;

		// The curve is a plain struct copy, so it must be assigned back to rate to take effect.
		ParticleSystem.MinMaxCurve emissionRateOverTime = emission.rate;
		emissionRateOverTime.constantMax = emissionRate;

		emission.rate = emissionRateOverTime;
	}
}
