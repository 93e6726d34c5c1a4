/*
 * Subclass components supply whole target tier lists for a crystal bomb.
 */
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;

public abstract class AbstractCustomActionForCrystalBomb : MonoBehaviour
{
    public abstract List<List<AbstractTile>> GetCustomTargets();
}
