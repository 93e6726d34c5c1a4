/*
 * Plays on-board banners for end of board, turn changes, reshuffle, last moves and extra turns,
 * each with localized upper-case text, a red or blue tint and an animator trigger. Each instance
 * has one role, set by isExtraTurnMessage: the main banner listens for the last-turns event, and
 * the extra-turn banner listens to BattleController's extra-move and turn-changed events. Other
 * messages arrive through the public Handle and Show methods. The isAvailable flag gates Show, so
 * after one banner starts, later ones are dropped until OnMessageAvailable opens the gate again.
 * InitComponent registers ShowReshuffle with the board shuffle controller, which then waits one
 * second for the banner before continuing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine;
using TMPro;

namespace ObnoNex.UI
{
    public class InBoardMessageController : MonoBehaviour
    {
        /// <summary>
        /// Set per instance before Awake, since Awake and OnDestroy use it to choose which events
        /// to hook, and OnMessageAvailable uses it to choose which gate to reopen.
        /// </summary>
        public bool isExtraTurnMessage;

        protected enum Message { EndBoard, YourTurn, EnemyTurn, Reshuffle, LastMoves, YourExtraTurn, EnemyExtraTurn }

        /// <summary>
        /// Filled once in InitTexts with one entry for every Message value.
        /// </summary>
        protected Dictionary<Message, string> messages;

        public Animator messageAnimator;

        public LocalizeNonRomanicSelector text;
        public LocalizeNonRomanicSelector text2;
        public Image backgroundImage;
        public Color blueTextColor;
        public Color blueBackgroundColor;
        public Color redTextColor;
        public Color redBackgroundColor;

        /// <summary>
        /// Holds the most recently requested message, even when Show dropped it because the gate
        /// was closed.
        /// </summary>
        private Message currentMessage;

        /**** Versus_Input Turn Message improvements*/
        public Animator messageExtraTurnAnimator;
        /// <summary>
        /// Text for the separate extra-turn banner, filled straight from localization rather than
        /// from the messages table.
        /// </summary>
        public TextMeshProUGUI textExtraTurn;
        /// <summary>
        /// True between EnterExtraTurn and ExitExtraTurn, so the "Exit" trigger is only sent when
        /// an extra-turn banner is up.
        /// </summary>
        private bool isExtraTurn;
        /****/

        protected bool isAvailable = true;
        /// <summary>
        /// Gates for the two banner kinds: Show and ShowExtraMove skip their work while theirs is
        /// false, and OnMessageAvailable sets one back to true.
        /// </summary>
        protected bool isAvailableMessageExtraTurn = true;

        private void Reset()
        {
            messageAnimator = GetComponent<Animator>();
        }

        private void Awake()
        {
            // Texts are loaded before any event can arrive, so Show always finds its message.
            InitTexts();

            /**** Versus_Input Turn Message improvements*/
            if (!isExtraTurnMessage)
            {
                GameUiController.OnSetAsLastTurns += HandleOnSetAsLastTurns;
            }
            else
            {
                BattleController.OnPlayerGotExtraMove += HandleOnPlayerGotExtraMove;
                BattleController.OnEnemyGotExtraMove += HandleOnEnemyGotExtraMove;
                BattleController.OnTurnChanged += HandleTurnChanged;
            }
        }

        /****/
        public void InitComponent()
        {
            if (Singleton<Match3Manager>.IsInstanceValid == true)
            {
                // Only works if a Match3Manager exists at this point; otherwise reshuffles get no
                // banner and no delay from this controller.
                Singleton<Match3Manager>.Instance.boardShuffleController.AddActionBeforeReshuffle(ShowReshuffle);
            }
        }
        /****/

        private void OnDestroy()
        {
            /**** Versus_Input Turn Message imporvements*/
            if (!isExtraTurnMessage)
            {
                // Must undo exactly what Awake subscribed, so isExtraTurnMessage must not change
                // while the object lives.
                GameUiController.OnSetAsLastTurns -= HandleOnSetAsLastTurns;
            }
            else
            {
                BattleController.OnPlayerGotExtraMove -= HandleOnPlayerGotExtraMove;
                BattleController.OnEnemyGotExtraMove -= HandleOnEnemyGotExtraMove;
                BattleController.OnTurnChanged -= HandleTurnChanged;
            }            
        }

        protected void HandleOnPlayerGotExtraMove()
        {
            ShowExtraMove(true);
        }

        protected void HandleOnEnemyGotExtraMove()
        {
            ShowExtraMove(false);
        }

        /// <summary>
        /// Any turn change, whatever the new state, closes an open extra-turn banner.
        /// </summary>
        protected void HandleTurnChanged(BattleController.TurnStates turnSate)
        {
            ExitExtraTurn();
        }

        protected void HandleOnSetAsLastTurns()
        {
            ShowLastMoves();
        }

        public void HandleEndBoard()
        {
            ShowEndBoard();
        }

        public void HandleEndTurn(BattleController.TurnStates state)
        {
            // Every state other than enemyTurn counts as the player's turn.
            if (state == BattleController.TurnStates.enemyTurn)
            {
                ShowEnemyTurn();
            }
            else
            {
                ShowYourTurn();
            }
        }

        public void HandleReshuffle()
        {
            ShowReshuffle();
        }

        /// <summary>
        /// Unlike HandleEndTurn, states other than enemy and player turn show nothing.
        /// </summary>
        public void HandleGotExtraTurn(BattleController.TurnStates state)
        {
            if (state == BattleController.TurnStates.enemyTurn)
            {
                ShowEnemyExtraTurn();
            }
            else if (state == BattleController.TurnStates.playerTurn)
            {
                ShowPlayerExtraTurn();
            }
        }

        protected void InitTexts()
        {
            messages = new Dictionary<Message, string>();

            // Without the localization singleton the raw keys themselves become the texts and an
            // error is logged, so banners still show something.
            if (DordaTo.IsInstanceValid)
            {
                Localization loc = DordaTo.Instance.localization;
                messages.Add(Message.EndBoard, loc.Get("game_message_welldone"));
                messages.Add(Message.EnemyTurn, loc.Get("game_message_enemyturn"));
                messages.Add(Message.YourTurn, loc.Get("game_message_yourturn"));
                messages.Add(Message.Reshuffle, loc.Get("game_message_reshuffle"));
                messages.Add(Message.LastMoves, loc.Get("game_message_lastmoves"));
                // Both extra-turn messages use the same localization key; they differ only in tint
                // and animation.
                messages.Add(Message.YourExtraTurn, loc.Get("game_ui_versus_stunned"));
                messages.Add(Message.EnemyExtraTurn, loc.Get("game_ui_versus_stunned"));
            }
            else
            {
                Debug.LogError("[InBoardMessageController] - InitTexts: DordaTo.Instance is NULL");
                messages.Add(Message.EndBoard, "game_message_welldone");
                messages.Add(Message.EnemyTurn, "game_message_enemyturn");
                messages.Add(Message.YourTurn, "game_message_yourturn");
                messages.Add(Message.Reshuffle, "game_message_reshuffle");
                messages.Add(Message.LastMoves, "game_message_lastmoves");
                messages.Add(Message.YourExtraTurn, "game_ui_versus_stunned");
                messages.Add(Message.EnemyExtraTurn, "game_ui_versus_stunned");
            }
        }

        /// <summary>
        /// Reopens the gate for this instance's banner kind only.
        /// </summary>
        public void OnMessageAvailable()
        {
            /**** Versus_Input Turn Message improvements*/
            if (!isExtraTurnMessage)
            {
                isAvailable = true;
            }
            else
            {
                isAvailableMessageExtraTurn = true;
            }
        }

        protected void ShowEndBoard()
        {
            currentMessage = Message.EndBoard;
            Show(Message.EndBoard);
        }

        protected void ShowYourTurn()
        {
            currentMessage = Message.YourTurn;
            Show(Message.YourTurn);
        }

        protected void ShowEnemyTurn()
        {
            currentMessage = Message.EnemyTurn;
            Show(Message.EnemyTurn);
        }

        protected void ShowLastMoves()
        {
            currentMessage = Message.LastMoves;
            Show(Message.LastMoves);
        }

        /// <summary>
        /// Registered as a pre-reshuffle action; it always returns false and reports back to the
        /// shuffle controller after the delay below.
        /// </summary>
        public bool ShowReshuffle()
        {
            currentMessage = Message.Reshuffle;
            Show(Message.Reshuffle);

            // The wait and the report to the shuffle controller happen even if Show dropped the
            // banner because the gate was closed.
            StartCoroutine(WaitAndShuffle(1f));

            return false;
        }

        /**** Versus_Input Turn Message imporvements*/
        public void ShowPlayerExtraTurn()
        {
            currentMessage = Message.YourExtraTurn;
            Show(currentMessage);
        }

        public void ShowEnemyExtraTurn()
        {
            currentMessage = Message.EnemyExtraTurn;
            Show(currentMessage);
        }
        /****/

        protected IEnumerator WaitAndShuffle(float time)
        {
            yield return new WaitForSeconds(time);
            Singleton<Match3Manager>.Instance.boardShuffleController.FinishOneActionBeforeReshuffle();
        }

        /// <summary>
        /// Closed gate means the message is silently lost, not queued.
        /// </summary>
        protected void Show(Message message)
        {
            if (isAvailable)
            {
                bool isRed = false;
                MotivatorAnimationMode mode = MotivatorAnimationMode.NONE;
                // Only the four turn messages pick a mode; EndBoard, Reshuffle and LastMoves stay
                // blue with mode NONE, which plays the "Entry" state.
                switch (message)
                {
                    case Message.YourTurn:
                        {
                            isRed = false;
                            mode = MotivatorAnimationMode.PLAYER_TO_PLAYER;
                        }
                        break;
                    case Message.YourExtraTurn:
                        {
                            isRed = false;
                            mode = MotivatorAnimationMode.PLAYER_TO_ENEMY;
                        }
                        break;
                    case Message.EnemyTurn:
                        {
                            isRed = true;
                            mode = MotivatorAnimationMode.ENEMY_TO_ENEMY;
                        }
                        break;
                    case Message.EnemyExtraTurn:
                        {
                            isRed = true;
                            mode = MotivatorAnimationMode.ENEMY_TO_PLAYER;
                        }
                        break;
                    default:
                        break;
                }

                if (isRed)
                {
                    TintRed();
                }
                else
                {
                    TintBlue();
                }

                // The gate closes before the animation starts, so anything arriving during it is
                // dropped until OnMessageAvailable runs.
                isAvailable = false;
                string _text = GetText(message);
                text.text = _text;
                text2.text = _text;
                
                Enter(mode);
            }
        }

        /// <summary>
        /// Checks the extra-turn gate, but the flag it clears is the main banner's isAvailable
        /// gate.
        /// </summary>
        protected void ShowExtraMove(bool isForPlayer)
        {
            if (isAvailableMessageExtraTurn)
            {
                string _text = string.Empty;

                if (isForPlayer)
                {
                    _text = "game_ui_versus_player1_extra";
                }
                else
                {
                    _text = "game_ui_versus_player2_extra";
                }

                isAvailable = false;
                // Needs a valid DordaTo instance here; unlike InitTexts there is no fallback to
                // the raw key.
                textExtraTurn.text = DordaTo.Instance.localization.Get(_text);
                EnterExtraTurn(isForPlayer);
            }
        }

        protected void TintBlue()
        {
            backgroundImage.color = blueBackgroundColor;
            // Only the first text gets the colored tint; non-Romanic localizations get white text
            // instead.
            if(DordaTo.Instance.localization.IsRomanic == true)
            {
                text.color = blueTextColor;
            }
            else
            {
                text.color = Color.white;
            }
        }

        protected void TintRed()
        {
            backgroundImage.color = redBackgroundColor;
            if (DordaTo.Instance.localization.IsRomanic == true)
            {
                text.color = redTextColor;
            }
            else
            {
                text.color = Color.white;
            }
        }

        protected string GetText(Message m)
        {
            // Cannot miss a key, since InitTexts adds all seven messages on both branches; the
            // text is shown in upper case.
            return messages[m].ToUpper();
        }

        /// <summary>
        /// Each turn mode fires a trigger for its transition; NONE and any other mode jump straight
        /// to the "Entry" state.
        /// </summary>
        protected void Enter(MotivatorAnimationMode state = MotivatorAnimationMode.NONE)
        {
            switch (state)
            {
                case MotivatorAnimationMode.PLAYER_TO_PLAYER:
                    {
                        messageAnimator.SetTrigger("PlayerToPlayer");
                    }
                    break;

                case MotivatorAnimationMode.PLAYER_TO_ENEMY:
                    {
                        messageAnimator.SetTrigger("PlayerToEnemy");
                    }
                    break;

                case MotivatorAnimationMode.ENEMY_TO_ENEMY:
                    {
                        messageAnimator.SetTrigger("EnemyToEnemy");
                    }
                    break;

                case MotivatorAnimationMode.ENEMY_TO_PLAYER:
                    {
                        messageAnimator.SetTrigger("EnemyToPlayer");
                    }
                    break;

                default:
                    {
                        messageAnimator.Play("Entry");
                    }
                    break;
            }
        }

        /**** Versus_Input Turn Message imporvements*/
        protected void EnterExtraTurn(bool isForPlayer)
        {
            // The player and the rival each have their own entry state on the extra-turn animator.
            if (isForPlayer)
            {
                messageExtraTurnAnimator.Play("Entry_User");
            }
            else
            {
                messageExtraTurnAnimator.Play("Entry_Rival");
            }

            isExtraTurn = true;
        }

        /// <summary>
        /// Does nothing when no extra-turn banner is up, so repeated turn changes send "Exit" at
        /// most once.
        /// </summary>
        private void ExitExtraTurn()
        {
            if(!isExtraTurn)
            {
                return;
            }

            messageExtraTurnAnimator.SetTrigger("Exit");
            isExtraTurn = false;
        }
        /****/
    }
}
