using UnityEngine;

/// <summary>
/// Pairs a particle system with the scale it started at, so the scale can be restored after being
/// changed.
/// </summary>
public class TileParticleAndScales
{

    public ParticleSystem particle;
    public Vector3 originalScale;
    /// <summary>
    /// this is a simple class for the lightning helper class.
    /// </summary>
    public TileParticleAndScales(ParticleSystem part, Vector3 scale)
    {
        particle = part;
        originalScale = scale;
    }
}
