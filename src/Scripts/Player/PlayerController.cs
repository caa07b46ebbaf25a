/*
 * Owns the current Player and applies each change to its mana, max mana, health and shield,
 * clamping the value and queuing a visual event that copies it into the PlayerView texts. Health
 * changes pass through effect rules first: a TheMoon buff cancels the change, a Temperance debuff
 * shrinks any loss to 1, and shield absorbs loss before health does. At turn start max mana grows
 * and mana refills. At turn end GameController removes expired effects and applies
 * damage-over-time, and reaching zero health reports death to GameController.
 */
using UnityEngine;

using TMPro;

using DG.Tweening;

using TarotCardGame.Cards;
using TarotCardGame.UI;
using TarotCardGame.Core;
using TarotCardGame.Utilities;
using TarotCardGame.VisualEventQueueSystem;

namespace TarotCardGame.Player {
    public class PlayerController : Singleton<PlayerController> {
#region Properties

		public Player CurrentPlayer => currentPlayer;
		public PlayerView PlayerView => playerView;

#endregion

#region Fields

		private Player currentPlayer;
		[SerializeField]
		private PlayerView playerView = null;


#endregion

#region Mana GUI Functions

		public void ModifyMana(Player player, int manaGainedOrLost) {
			Debug.Log("ModifyMana.ModifyMana() called");

			player.currentMana += manaGainedOrLost;
			
			if (player.currentMana < 0) {
				player.currentMana = 0;
			}
			else if (player.currentMana > player.currentMaxMana) {
				player.currentMana = player.currentMaxMana;
			}

			// The string is built now, so the queued event shows this value even if mana changes
			// again before the event runs.
			var specialGuiString = player.currentMana.ToString() + " / " + player.currentMaxMana.ToString();

			Singleton<VisualEventManager>.Instance.CreateVisualEvent(() => AutoUpdateManaGUI(specialGuiString));
		}
		
		public void ModifyMaxMana(Player player, int maxEnergyGainedOrLost) {
			Debug.Log("PlayerController.ModifyMaxMana() called");

			player.currentMaxMana += maxEnergyGainedOrLost;
			
			if (player.currentMaxMana < 0) {
				player.currentMaxMana = 0;
			}

			else if (player.currentMaxMana > player.maxManaLimit) {
				player.currentMaxMana = player.maxManaLimit;
			}

			var specialGuiString = player.currentMana.ToString() + " / " + player.currentMaxMana.ToString();
			Singleton<VisualEventManager>.Instance.CreateVisualEvent(() => AutoUpdateManaGUI(specialGuiString));
		}

		private void AutoUpdateManaGUI(string value) {
			PlayerView.manaText.text = value;
		}
		
#endregion

#region Health GUI Functions

		public void ModifyHealth(Player player, int healthGainedOrLost) {
			foreach (var buff in player.buffs) {
				// Any TheMoon buff zeroes the change, healing included, so the Temperance check
				// below then sees no loss.
				if (buff.effectType == CardEffectType.TheMoon) {
					healthGainedOrLost = 0;
				}
			}

			foreach (var debuff in player.debuffs) {
				if (debuff.effectType == CardEffectType.Temperance) {
					if (healthGainedOrLost < 0) {
						// Any loss becomes exactly 1 point, so -8 turns into -1 before shield is
						// applied.
						healthGainedOrLost = -1;
					}
				}
			}

			if (player.currentShield != 0) {
				if (healthGainedOrLost < 0) {
					// With shield 10 and a loss of 8, shield drops to 2 and health is untouched. A
					// loss equal to the shield leaves it at exactly 0.
					if (Mathf.Abs(healthGainedOrLost) <= player.currentShield) {
						ModifyShield(player, healthGainedOrLost);
						healthGainedOrLost = 0;
					}
				
					else {
						// With shield 5 and a loss of 8, the remaining -3 reaches health. The
						// shield is zeroed, and ModifyShield with 0 queues that zero for the GUI.
						healthGainedOrLost += player.currentShield;
						DestroyShield(player);
						ModifyShield(player, player.currentShield);
					}
				}
			}
			
			Debug.Log("PlayerController.ModifyHealth() called");

			player.currentHealth += healthGainedOrLost;
			
			
			// Health is clamped to 0..maxHealthLimit, so overkill and overhealing are dropped.
			if (player.currentHealth < 0) {
				player.currentHealth = 0;
			}

			else if (player.currentHealth > player.maxHealthLimit) {
				player.currentHealth = player.maxHealthLimit;
			}
			
			var currentHealth = player.currentHealth.ToString();
			Singleton<VisualEventManager>.Instance.CreateVisualEvent(() => AutoUpdateHealthGUI(currentHealth));

			if (player.currentHealth <= 0) {
				Singleton<GameController>.Instance.HandlePlayerDeath();
			}
		}
		
		private void AutoUpdateHealthGUI(string value) {
			PlayerView.healthText.text = value;
		}

		public void  CheckForDamageOverTimeDebuffs() {
			var totalDamageOvertimeAmount = 0;

			// Stacked DamageOverTime debuffs add up: 2 and 3 deal 5 in one ModifyHealth call,
			// which still goes through TheMoon, Temperance and shield.
			foreach (var debuff in currentPlayer.debuffs) {
				if (debuff.effectType == CardEffectType.DamageOverTime) {
					totalDamageOvertimeAmount += debuff.damageAmount;
				}
			}
			
			Debug.Log("DoT - " + totalDamageOvertimeAmount.ToString());
			ModifyHealth(currentPlayer, -totalDamageOvertimeAmount);
			
			var currentHealth = currentPlayer.currentHealth.ToString();
			
			Singleton<VisualEventManager>.Instance.CreateVisualEvent(() => AutoUpdateHealthGUI(currentHealth));
			if (currentPlayer.currentHealth <= 0) {
				Singleton<GameController>.Instance.HandlePlayerDeath();
			}
		}

#endregion

#region Shield GUI Functions

		public void DestroyShield(Player player) {
			player.currentShield = 0;
		}

		public void ModifyShield(Player player, int shieldGained) {
			// Passing 0 clears the shield instead of adding nothing, and ModifyHealth uses this to
			// push a broken shield's zero to the GUI.
			if (shieldGained == 0) {
				player.currentShield = 0;
			}
			else {
				player.currentShield += shieldGained;
			}

			var specialGuiString = player.currentShield.ToString();
			Singleton<VisualEventManager>.Instance.CreateVisualEvent(() => AutoUpdateShieldGUI(specialGuiString));
		}

		private void AutoUpdateShieldGUI(string value) {
			PlayerView.shieldText.text = value;
		}
		
#endregion

#region OnTurn Player Functions

		public void CreateNewPlayer() {
			currentPlayer = new Player();
			// A new Player starts at 0 health, so this heals it to maxHealthLimit (50) and shows
			// the value.
			ModifyHealth(currentPlayer, currentPlayer.maxHealthLimit);
		}

		public void OnPlayerNewTurnStart() {
			// Max mana grows each turn by 1 plus the GainMana buff amounts, capped at
			// maxManaLimit. With no buffs, turn 1 gives 1 and turn 2 gives 2.
			var maxManaModifier = 1 + CheckforManaBuffsandDebuffs();

			ModifyMaxMana(CurrentPlayer, maxManaModifier);
			// Adding the full max and then clamping always refills mana to exactly currentMaxMana.
			ModifyMana(CurrentPlayer, CurrentPlayer.currentMaxMana);
		}

		public int CheckforManaBuffsandDebuffs() {
			var manaModifier = 0;
			foreach (var buff in currentPlayer.buffs) {
				if (buff.effectType == CardEffectType.GainMana) {
					manaModifier += buff.damageAmount;
				}
			}

			return manaModifier;
		}

		public void RemoveBuffsAndDebuffs(int roundCount) {
			currentPlayer.buffs.RemoveAll(x => x.cardExpiration <= roundCount);
			currentPlayer.debuffs.RemoveAll(x => x.cardExpiration <= roundCount);
		}

		public void AddBuff(Player player, CardEffect effect) {
			// Expiration is the current turn plus cardDuration, and RemoveBuffsAndDebuffs compares
			// it with <=. A duration of 0 is therefore removed at the end of the turn it was
			// added.
			effect.cardExpiration = Singleton<GameController>.Instance.currentTurnCount;
			effect.cardExpiration += effect.cardDuration;
			player.buffs.Add(effect);
		}

		public void AddDebuff(Player player, CardEffect effect) {
			effect.cardExpiration = Singleton<GameController>.Instance.currentTurnCount;
			effect.cardExpiration += effect.cardDuration;
			player.debuffs.Add(effect);
		}
		
#endregion
    }
}
