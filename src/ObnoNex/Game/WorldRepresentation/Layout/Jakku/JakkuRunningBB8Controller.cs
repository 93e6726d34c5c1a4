/*
 * Gets all its behaviour from TerrainMoverController and adds nothing of its own.
 */
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Layout.Jakku
{
    public class JakkuRunningBB8Controller : TerrainMoverController
    {

    }
}
