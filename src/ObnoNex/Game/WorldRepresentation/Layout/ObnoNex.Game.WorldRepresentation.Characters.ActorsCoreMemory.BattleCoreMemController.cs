/*
 * Links four actor loaders to the battle animations of two player actors and two foes. When a
 * loader reports its spawned actor, the matching handler caches that actor's
 * BattleActorController, and the protected helpers later fire triggers or set the faint bool on
 * those controllers' animators. Turn and win events reach two empty virtual handlers, so a
 * subclass decides which helpers run on each turn. The helpers need their controllers assigned,
 * either in the inspector or by a loader, before they are called.
 */
using UnityEngine;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
	public class BattleCoreMemController : MonoBehaviour
	{
		[Space(5)]
		[Header("")]
		[SerializeField] protected ActorLoader player1Loader;
		[SerializeField] protected ActorLoader player2Loader;
		[SerializeField] protected ActorLoader foe1Loader;
		[SerializeField] protected ActorLoader foe2Loader;
		
		[SerializeField] protected BattleActorController player1Controller;
		[SerializeField] protected BattleActorController player2Controller;
		[SerializeField] protected BattleActorController foe1Controller;
		[SerializeField] protected BattleActorController foe2Controller;

		[SerializeField] protected string playerAttackTrigger="Attack";
		[SerializeField] protected string playerWinTrigger="Win";
		[SerializeField] protected string foeAttackTrigger="Attack";
		[SerializeField] protected string foe1HitTrigger="Hit";
		[SerializeField] protected string foe2HitTrigger="Electrocuted";
		[SerializeField] protected string foeFaintBool="Faint";		
		
		/// <summary>
		/// Subscriptions made here are undone in OnDestroy, because the static BattleController and
		/// Match3Logic events would otherwise keep calling this component after it is destroyed.
		/// Unity's bool conversion skips loaders left empty in the inspector.
		/// </summary>
		void Awake()
		{
			if(player1Loader)
				player1Loader.OnLoadedActor+=HandleOnPlayer1Loaded;
			
			if(player2Loader)
				player2Loader.OnLoadedActor+=HandleOnPlayer2Loaded;
			
			if(foe1Loader)
				foe1Loader.OnLoadedActor+=HandleOnFoe1Loaded;
			
			if(foe2Loader)
				foe2Loader.OnLoadedActor+=HandleOnFoe2Loaded;				
			
			BattleController.OnTurnChanged += HandleOnTurnChanged;
			
			Match3Logic.OnWinGame+=HandleOnWin;
		}

		void OnDestroy()
		{
			if(player1Loader)
				player1Loader.OnLoadedActor-=HandleOnPlayer1Loaded;
			
			if(player2Loader)
				player2Loader.OnLoadedActor-=HandleOnPlayer2Loaded;
			
			if(foe1Loader)
				foe1Loader.OnLoadedActor-=HandleOnFoe1Loaded;
			
			if(foe2Loader)
				foe2Loader.OnLoadedActor-=HandleOnFoe2Loaded;	
			
			BattleController.OnTurnChanged -= HandleOnTurnChanged;

			Match3Logic.OnWinGame -= HandleOnWin;
		}

		protected virtual void HandleOnTurnChanged(BattleController.TurnStates state)
		{
		}

		protected virtual void HandleOnWin()
		{
		}

		/// <summary>
		/// Overwrites any controller assigned in the inspector with the one on the loaded instance.
		/// GetComponent gives null if that instance has none, so the attack helpers need the
		/// component to be present.
		/// </summary>
		protected void HandleOnPlayer1Loaded(GameObject _instance)
		{
			player1Controller=_instance.GetComponent<BattleActorController>();
		}
		
		protected void HandleOnPlayer2Loaded(GameObject _instance)
		{
			player2Controller=_instance.GetComponent<BattleActorController>();
		}
		
		protected void HandleOnFoe1Loaded(GameObject _instance)
		{
			foe1Controller=_instance.GetComponent<BattleActorController>();
		}
		
		protected void HandleOnFoe2Loaded(GameObject _instance)
		{
			foe2Controller=_instance.GetComponent<BattleActorController>();
		}

		/// <summary>
		/// Player 1 always pairs with foe 1 and player 2 with foe 2. The two foes differ only in
		/// their hit trigger, foe1HitTrigger versus foe2HitTrigger.
		/// </summary>
		protected void Player1Attacks()
		{
			player1Controller.myAnimator.SetTrigger(playerAttackTrigger);
			foe1Controller.myAnimator.SetTrigger(foe1HitTrigger);
		}

		protected void Player2Attacks()
		{
			player2Controller.myAnimator.SetTrigger(playerAttackTrigger);
			foe2Controller.myAnimator.SetTrigger(foe2HitTrigger);
		}

		/// <summary>
		/// The faint bool is set after the attack and hit triggers. As a bool rather than a
		/// trigger, it stays set and holds the foe in its faint state until something clears it.
		/// </summary>
		protected void Player1AttacksAndWin()
		{
			Player1Attacks();
			foe1Controller.myAnimator.SetBool(foeFaintBool,true);
		}

		protected void Player2AttacksAndWin()
		{
			Player2Attacks();
			foe2Controller.myAnimator.SetBool(foeFaintBool,true);
		}

		protected virtual void Foe1Attacks()
		{
			foe1Controller.myAnimator.SetTrigger(foeAttackTrigger);
		}

		protected virtual void Foe2Attacks()
		{
			foe2Controller.myAnimator.SetTrigger(foeAttackTrigger);
		}

		protected virtual void Player1Win()
		{
			player1Controller.myAnimator.SetTrigger(playerWinTrigger);
		}

		protected virtual void Player2Win()
		{
			player2Controller.myAnimator.SetTrigger(playerWinTrigger);
		}
	}
}
