/*
 * Runs a single battle between the player and one enemy. Start resets the turn count, creates both
 * combatants and the deck, then opens the first player turn. Each end-turn click runs the player's
 * end-of-turn cleanup, the whole enemy turn and the next player turn within one call. Pacing is
 * left to the events and delays pushed onto the visual event queue. whoseTurn gates the button,
 * and isGameOver, set once by either death handler, stops any further turn from starting.
 */
using UnityEngine;

using TarotCardGame.Cards;
using TarotCardGame.EnemyLogic;
using TarotCardGame.UI;
using TarotCardGame.Player;
using TarotCardGame.Utilities;
using TarotCardGame.VisualEventQueueSystem;

namespace TarotCardGame.Core {
    public class GameController : Singleton<GameController> {
    #region Properties

        public WhoseTurn WhoseTurn => whoseTurn;
        public int CurrentTurnCount => currentTurnCount;

    #endregion

    #region Fields

        private WhoseTurn whoseTurn;
        /// <summary>
        /// This is a public field as well as behind the property, and PlayerController.AddBuff
        /// reads it directly to stamp effect expirations.
        /// </summary>
        public int currentTurnCount;
		private bool isGameOver;

    #endregion

    #region Run Start and End

        /// <summary>
        /// Start runs after every scene object's Awake, so each Singleton Instance that
        /// StartNewGame uses has been assigned by then.
        /// </summary>
        private void Start() {
            StartNewGame();
        }

        private void StartNewGame() {
            currentTurnCount = 0;

			// Sets a new Player
			Singleton<PlayerController>.Instance.CreateNewPlayer();

			// Sets the Enemy
			var enemy = Singleton<EnemyController>.Instance;
			enemy.CreateNewEnemyFromData(enemy.EnemyToFight);

			// Start of round

			Singleton<CardController>.Instance.BuildPlayerDeckOnNewGameStart();

             StartNewPlayerTurn();
        }

		// Handle Player death
		public void HandlePlayerDeath() {
			EndGame("Defeat");
		}

		// Handle Enemy death
		public void HandleEnemyDeath() {
			EndGame("Victory");
		}

		// Announces the result once; no turn starts after it
		private void EndGame(string result) {
			// ModifyHealth and CheckForDamageOverTimeDebuffs can both report the same death, so
			// this guard keeps a second result notification from being queued.
			if (isGameOver) {
				return;
			}

			isGameOver = true;
			// Setting Enemy makes OnEndTurnButtonClicked ignore any click after the battle ends.
			whoseTurn = WhoseTurn.Enemy;
			Singleton<VisualEventManager>.Instance.CreateVisualEvent(() => {
				Singleton<UIController>.Instance.DoTurnChanceNotification(result);
			});
		}

    #endregion

    #region Player or Enemy turn functions

		public void StartNewPlayerTurn() {
			if (isGameOver) {
				return;
			}
            Debug.Log("Current turn count is:" + currentTurnCount);
			currentTurnCount += 1;
			// The queued lambda captures this local copy, so it shows this turn's number rather
			// than whatever the field holds when it runs.
			var turnCount = currentTurnCount;

			whoseTurn = WhoseTurn.Player;

			Singleton<VisualEventManager>.Instance.CreateVisualEvent(() => {
				Singleton<UIController>.Instance.EndTurnButton.AnimateToPlayerTurnState();
			});

			Singleton<VisualEventManager>.Instance.CreateVisualEvent(() => {
				Singleton<UIController>.Instance.DoTurnChanceNotification("Player Turn " + turnCount);
			});

			Singleton<EnemyController>.Instance.HandleDetermineAndSetNextAction();
			// At 15 health or less the enemy also chooses a second action. StartNewEnemyTurn
			// resolves it after the first if health is still at that level.
			if (Singleton<EnemyController>.Instance.CurrentEnemy.currentHealth <= 15) {
				Singleton<EnemyController>.Instance.HandleDetermineAndSetNextActionNext();
			}


			Singleton<PlayerController>.Instance.OnPlayerNewTurnStart();
			Singleton<CardController>.Instance.OnPlayerNewTurnStart();
		}

		public void EndPlayerTurn() {

			Singleton<VisualEventManager>.Instance.CreateVisualEvent(() => {
				Singleton<UIController>.Instance.EndTurnButton.AnimateToEnemyTurnState();
				
			});
			Singleton<CardController>.Instance.OnPlayerTurnEnd();
			// This removes effects whose cardExpiration is at or below this count. For example, an
			// effect added on turn 3 with duration 2 is removed after player turn 5.
			Singleton<PlayerController>.Instance.RemoveBuffsAndDebuffs(currentTurnCount);
			Singleton<PlayerController>.Instance.CheckForDamageOverTimeDebuffs();
		}

		public void StartNewEnemyTurn() {
			if (isGameOver) {
				return;
			}
			var turnCount = currentTurnCount;

            Singleton<VisualEventManager>.Instance.CreateVisualEvent(
                () => { Singleton<UIController>.Instance.DoTurnChanceNotification("Enemy Turn " + turnCount); }, QueuePosition.Back, 0f, 1f);
			
			Singleton<VisualEventManager>.Instance.InsertTimeDelayInQueue(1.5f);
			Singleton<EnemyController>.Instance.ResolveEnemyAction();
			if (Singleton<EnemyController>.Instance.CurrentEnemy.currentHealth <= 15) {
				Singleton<VisualEventManager>.Instance.InsertTimeDelayInQueue(1.5f);
				Singleton<EnemyController>.Instance.ResolveEnemyActionNext();
			}
			EndEnemyTurn();
		}

		public void EndEnemyTurn() {
			Singleton<VisualEventManager>.Instance.InsertTimeDelayInQueue(1f);
			Singleton<EnemyController>.Instance.RemoveBuffsAndDebuffs(currentTurnCount);
			Singleton<EnemyController>.Instance.CheckForDamageOverTimeDebuffs();
            StartNewPlayerTurn();
		}
		

		#endregion

		// Button logic
		public void OnEndTurnButtonClicked() {
			if (whoseTurn != WhoseTurn.Player) {
				return;
			}

			EndPlayerTurn();
			StartNewEnemyTurn();
		}
	}
}
