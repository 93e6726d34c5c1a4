/*
 * Battle ship actor whose configuration can switch on an alternate animation.
 */
using System.Collections.Generic;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class ShipBattleActorController : BattleActorController
    {
        protected override void InitComponent()
        {
            base.InitComponent();
        }

        public override void Configure(List<string> _configuration)
        {
            if (!CheckConfigurationValid(_configuration))
                return; // Configuration empty, do nothing
            // Only the first entry is read, case-insensitively, so "Anim Alt" also sets the bool.
            // Any other value leaves the animator unchanged.
            if (_configuration[0].ToLower() == "anim alt")
            {
                myAnimator.SetBool("Anim alt", true);
            }
        }
    }
}
