/*
 * Shows a single character reward. Show loads the character's album sprite, hands it to
 * characterReward and plays the enter animation; Tapped only runs its callback; Exit hides the
 * background and moves the reward out before reporting completion. The sprite comes from Resources
 * when the map's album bundle is excluded from asset bundles, otherwise from the bundle as a
 * texture. Only the first entry of rewardsObtained.rewards is used.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem.Rewards;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.UI.PopUps.RewardsPopup
{
	public class RewardsPopupCharacter : AbstractRewardsPopupItem
	{
		[Header("References")]
        public Transform rewardContainer;
        public Animator animator;
		public CharacterReward characterReward;
		
		public override IEnumerator Show(RewardsPopupWindowView.RewardsObtained rewardsObtained, Action callback = null)
		{
			//Asset reward is from SimpleFamily
			if(!rewardsObtained.isSimple)
			{
				// Character rewards must arrive as simple rewards; anything else is logged and the
				// coroutine ends without showing anything or calling back.
				Debug.LogError("Reward incorrecta");
				yield break;
			}

            showCallBack = callback;

            // The bundle path includes the user's current map in lower case, so the same character
            // name resolves per map.
            string bundle = "textures/album/" + Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap().ToLower();
            string characterName = "SW_Album_Character_" + rewardsObtained.rewards[0].name;

            bool isBundleExcluded = Singleton<DordaTo>.Instance.configuration.assetBundles.IsAtlasExcluded(bundle);

            Sprite characterSprite = null;

            if (isBundleExcluded)
            {
                characterSprite = Resources.Load<Sprite>(characterName);

                // If the sprite isn't found, nothing is initialised and the show callback is not
                // called.
                if (characterSprite != null)
                {
                    characterReward.InitComponent(rewardsObtained.rewards[0].name, characterSprite);
                    animator.SetTrigger("CharacterRewardEnter");

                    if (showCallBack != null)
                    {
                        showCallBack();
                    }
                }
            }
            else
            {
                yield return StartCoroutine(Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<Texture2D>(bundle, characterName, (Texture2D sp) =>
                {
                    // The bundle yields a Texture2D, so a sprite is built over the whole texture
                    // with a centred pivot.
                    characterSprite = Sprite.Create(sp, new Rect(0, 0, sp.width, sp.height), new Vector2(0.5f, 0.5f));

                    if (characterSprite != null)
                    {
                        characterReward.InitComponent(rewardsObtained.rewards[0].name, characterSprite);
                        animator.SetTrigger("CharacterRewardEnter");

                        if (callback != null)
                        {
                            callback();
                        }
                    }
                }));
            }
        }
        
		
		public override IEnumerator Tapped(Action callback = null)
		{
			tapCallBack = callback;

			if (tapCallBack != null)
			{
				tapCallBack();
			}
			yield break;
		}
		
		public override IEnumerator Exit(Action callback = null)
		{
			this.exitCallBack = callback;

			BaseReward.Cases exitUI = CheckExitCase(characterReward);

            BackgroundPopUpWindowLogic.HideBackground();
			
			animator.enabled = false;

			// Exit completes only when MoveTo invokes this delegate, which hides the reward, runs
			// exitCallBack and then refreshes the album notification on the current window; the
			// coroutine itself ends at once.
			characterReward.MoveTo(configuration, exitUI, ((RewardsPopupWindowView)Singleton<WindowManager>.Instance.CurrentPopup.PopupWindowView).chestCamera, delegate
			{
				characterReward.gameObject.SetActive(false);
				FinishExitAnimation();

				((DroidBayWindow)Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator).UpdateAlbumNotification();
			});
			
			yield break;
		}
		
		protected void FinishExitAnimation()
		{
			//Inform that the exit finished
			if (exitCallBack != null)
			{
				exitCallBack();
			}
		}
	}
}
