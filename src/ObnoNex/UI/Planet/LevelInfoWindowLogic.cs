/*
 * Plays the reward cards sound shortly after the level info window starts showing, using a
 * serialized event name and delay.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.UI.Planet 
{
    public class LevelInfoWindowLogic : RenneZoWindowLogic 
    {
        [SerializeField]
        protected string rewardsAudioEvent = "UI_RewardCards";

        [SerializeField]
        protected float timeToSendRewardAudioEvent = 0.5f;

        protected override void WindowPreShow(Window window, bool forward) 
        {
            base.WindowPreShow(window, forward);

            // The event fires timeToSendRewardAudioEvent seconds after pre-show, 0.5 by default.
            Singleton<RenneZoUtils>.Instance.DoAfterSeconds(timeToSendRewardAudioEvent, delegate 
            {
                AudioEventsBroadcaster.SendAudioEvent(rewardsAudioEvent, MasterSoundManager.EventOption.PLAY, null);
            });
        }
    }
}
