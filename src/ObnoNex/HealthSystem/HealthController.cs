/*
 * Manages lives and their refill timer, all stored in the memory card's health data. TimeToRefill
 * is the moment lives are full again: each consumed life pushes it one regeneration period
 * further, and CheckAndRefill derives the lives owed from how far ahead that moment lies. Update
 * counts down the remainder of the current period and grants one life at zero, using isZeroReached
 * so that each crossing yields a single life. While TimeToEndOfInfiniteLives is in the future,
 * ConsumeLife succeeds without spending anything. Static events report changed values, timer
 * expiry and first activation of infinite lives.
 */
namespace ObnoNex.HealthSystem {
	using System;
	using UnityEngine;
	using ObnoNex.AppManager;
	using ObnoNex.Game;

	using ObnoNex.Utils;

	public class HealthController : MonoBehaviour {

		public static event Action OnTimerReachedZero;

		public static event Action OnLivesValueChanged;

		public static event Action OnUnlimitedLivesActivated; // When was activated for first time

		private int seconds;
		/// <summary>
		/// Starts true so a countdown already at zero on the first frame grants nothing;
		/// IncrementLives sets it again once lives reach the maximum.
		/// </summary>
		private bool isZeroReached = true;

		private float f_deltaLives;
		private int i_deltaLives;
		private int livesIShouldHave;
		private int livesRefill;
		private TimeSpan span;
		private string timeText;

		private DateTime cachedTimeToRefill;

		private bool isInfiniteLivesActive;

		private TimeSpan infiniteLivesSpan;

		public const string FULL_LIVES_KEY = "full_lives";
		private string fullText = string.Empty;
		private string FullText {
			get {
				// Cached after the first lookup; an empty localized result is looked up again on
				// each read.
				if ( fullText == string.Empty )
					fullText = DordaTo.Instance.localization.Get( FULL_LIVES_KEY );
				return fullText;
			}
		}

		public void InitComponent() {
			// A refill moment at or before now means every period has elapsed, so lives are filled
			// and the timer restarts from now.
			if ( GetTimeUntilRefill().CompareTo( UnbiasedTime.Instance.Now() ) <= 0 ) {
				IncrementLives( DordaTo.Instance.configuration.settings.MaxLives );
				ResetTimeToRefill();
			}

			if ( DordaTo.IsInstanceValid && DordaTo.Instance.memoryCard != null && DordaTo.Instance.memoryCard.health != null ) {
				// Fallback for GetTimeUntilRefill once DordaTo or its save data is gone.
				cachedTimeToRefill = DordaTo.Instance.memoryCard.health.TimeToRefill;
			}
		}

		public bool IsInfiniteLivesActive {
			get {
				// Even this getter has a side effect: it updates the cached flag and raises
				// OnLivesValueChanged when infinite lives start or end.
				bool previousIsInfiniteLives = DordaTo.Instance.memoryCard.health.TimeToEndOfInfiniteLives.CompareTo( UnbiasedTime.Instance.Now() ) > 0;

				if ( isInfiniteLivesActive != previousIsInfiniteLives ) {
					isInfiniteLivesActive = previousIsInfiniteLives;

					if ( OnLivesValueChanged != null )
						OnLivesValueChanged();
				}

				return previousIsInfiniteLives;
			}
		}

		public void BuyInfiniteLives( int quantity ) {
			AddTimeToInfiniteLives( quantity );

			DordaTo.Instance.SaveGame();
		}

		private void AddTimeToInfiniteLives( int quantity ) {
			if ( !IsInfiniteLivesActive ) {
				// Starts from now when inactive and extends the current end otherwise; e.g. buying
				// 60 minutes with 20 left gives 80.
				DordaTo.Instance.memoryCard.health.TimeToEndOfInfiniteLives = UnbiasedTime.Instance.Now().AddMinutes( quantity );

				if ( OnUnlimitedLivesActivated != null )
					OnUnlimitedLivesActivated();
			} else {
				DordaTo.Instance.memoryCard.health.TimeToEndOfInfiniteLives = DordaTo.Instance.memoryCard.health.TimeToEndOfInfiniteLives.AddMinutes( quantity );
			}
		}

		public bool FullRefill() {
			if ( IsLifeAtMax() ) {
				return false;
			}

			IncrementLives( DordaTo.Instance.configuration.settings.MaxLives );
			ResetTimeToRefill();

			return true;
		}

		public bool ConsumeLife() {			
			// Refilling first makes lives regenerated while away count before the zero check.
			CheckAndRefill();

			if ( IsInfiniteLivesActive )
				return true;

			if ( DordaTo.Instance.memoryCard.health.Lives <= 0 ) {
				return false;
			}

			// At full the old refill moment is stale, so it is moved to now; with an 1800-second
			// period, TimeToRefill then becomes now + 1800.
			if ( IsLifeAtMax() ) {
				ResetTimeToRefill();
			}

			DecrementLives( 1 );
			AddDiffTimeSeconds( DordaTo.Instance.configuration.settings.RegenerationTimeInSeconds );

			DordaTo.Instance.SaveGame();

			return true;
		}

		public bool RecoverLife() {
			if ( IsLifeAtMax() )
				return false;

			IncrementLives( 1 );
			DordaTo.Instance.SaveGame();

			return true;
		}

		public int GetLivesLeft() {
			CheckAndRefill();
			return DordaTo.Instance.memoryCard.health.Lives;
		}

		public string PrintLivesLeft() {
			if ( IsInfiniteLivesActive )
				return "∞";

			return GetLivesLeft().ToString();
		}

		/// <summary>
		/// Reports full when DordaTo is not valid, which makes Update and the refill paths do
		/// nothing.
		/// </summary>
		public bool IsLifeAtMax() {
			if ( DordaTo.IsInstanceValid )
				return DordaTo.Instance.memoryCard.health.Lives >= DordaTo.Instance.configuration.settings.MaxLives;

			return true;
		}

		public string HealthTimeToString( out bool isUnlimited ) {
			if ( IsInfiniteLivesActive ) {
				isUnlimited = true;
				return RenneZoUtils.Instance.GetStringFromTime( DordaTo.Instance.memoryCard.health.TimeToEndOfInfiniteLives );
			}

			isUnlimited = false;

			if ( IsLifeAtMax() )
				return FullText;

			return RenneZoUtils.Instance.GetStringFromSeconds( seconds );
		}

		public void IncrementLives( int ammount ) {
			if ( ammount == 0 )
				return;

			// Clamped to 0..MaxLives, so passing MaxLives fills lives completely.
			DordaTo.Instance.memoryCard.health.Lives = Mathf.Clamp( DordaTo.Instance.memoryCard.health.Lives + ammount,
			                                                          0,
			                                                          DordaTo.Instance.configuration.settings.MaxLives );

			if ( DordaTo.Instance.memoryCard.health.Lives == DordaTo.Instance.configuration.settings.MaxLives )
				isZeroReached = true;

			if ( OnLivesValueChanged != null )
				OnLivesValueChanged();
		}

		public int GetSecondsToRefillLives() {
			double remaining = (GetTimeUntilRefill() - UnbiasedTime.Instance.Now()).TotalSeconds;
			// Checked before converting because Convert.ToInt32 throws above int.MaxValue; such a
			// distant moment reports 1800 seconds.
			if ( remaining > int.MaxValue )
				return 30 * 60;
			if ( remaining <= 0 )
				return 0;
			else
				return Convert.ToInt32( remaining );
		}


		private void DecrementLives( int ammount ) {
			if ( ammount == 0 )
				return;

			// Not clamped; ConsumeLife returns before this when lives are zero or fewer.
			DordaTo.Instance.memoryCard.health.Lives -= ammount;

			if ( OnLivesValueChanged != null )
				OnLivesValueChanged();
		}

		private void AddDiffTimeSeconds( int diffSeconds ) {
			DordaTo.Instance.memoryCard.health.TimeToRefill = DordaTo.Instance.memoryCard.health.TimeToRefill.AddSeconds( diffSeconds );
		}

		private void ResetTimeToRefill() {
			DordaTo.Instance.memoryCard.health.TimeToRefill = UnbiasedTime.Instance.Now();
		}

		private DateTime GetTimeUntilRefill() {
			if ( DordaTo.IsInstanceValid && DordaTo.Instance.memoryCard != null && DordaTo.Instance.memoryCard.health != null ) {
				return DordaTo.Instance.memoryCard.health.TimeToRefill;
			}

			return cachedTimeToRefill;
		}

		private void Update() {
			if ( !DordaTo.isReady )
				return;

			if ( IsLifeAtMax() ) {
				return;
			}

			seconds = GetSecondsToRefillLives();
			// Reduces the total to the current period; e.g. 4000 seconds left with an 1800-second
			// period gives 400 until the next life.
			seconds = seconds % DordaTo.Instance.configuration.settings.RegenerationTimeInSeconds;

			// Fires once per crossing; isZeroReached blocks repeats until the countdown is above
			// zero again.
			if ( seconds <= 0 && !isZeroReached ) {
				if ( OnTimerReachedZero != null )
					OnTimerReachedZero();

				RecoverLife();
				isZeroReached = true;
			} else if ( seconds > 0 && isZeroReached ) {
				isZeroReached = false;
			}
		}


		private bool CheckAndRefill() {
			// Computed before the max check but only used after it.
			bool timeIsUp = System.DateTime.Compare( GetTimeUntilRefill(), UnbiasedTime.Instance.Now() ) < 0;

			if ( IsLifeAtMax() ) {
				return false;
			}

			if ( timeIsUp ) {
				IncrementLives( DordaTo.Instance.configuration.settings.MaxLives );
				DordaTo.Instance.SaveGame();
				return true;
			}

			// Periods still outstanding, rounded up, are lives not yet regenerated; e.g. 2500
			// seconds at 1800 per life gives 1.39, ceiling 2, so with 5 max the player should have
			// 3.
			f_deltaLives = Convert.ToSingle( (GetTimeUntilRefill() - UnbiasedTime.Instance.Now()).TotalSeconds ) / DordaTo.Instance.configuration.settings.RegenerationTimeInSeconds;
			i_deltaLives = Mathf.CeilToInt( f_deltaLives );
			livesIShouldHave = (DordaTo.Instance.configuration.settings.MaxLives - i_deltaLives);

			livesRefill = livesIShouldHave - DordaTo.Instance.memoryCard.health.Lives;

			// Only raises lives; a count already at or above the target is left alone.
			if ( livesRefill > 0 ) {
				IncrementLives( livesRefill );
				DordaTo.Instance.SaveGame();
				return true;
			}

			return false;
		}

		public void SetIsZeroReached( bool setBool ) {
			isZeroReached = setBool;
		}

		public void OnApplicationPause( bool pauseStatus ) {
			// Update does not run while paused, so regeneration during background time is caught
			// up here.
			if ( !pauseStatus && DordaTo.isReady ) { // do refill check only on resume 
				CheckAndRefill();
			}
		}
	}
}
