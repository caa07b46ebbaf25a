/*
 * Drives a whole fight through the scene and checks what the player would see: the health, mana
 * and pile texts, the turn notice, the hand, and the enemy's intent icon. Each test gets a fresh
 * Scene from the constructor and unloads it in Dispose. Tests read game state through the
 * controllers' static Instance singletons, which is why the assembly turns off parallel test runs.
 * The helpers rewrite a hand card or the enemy's planned action before a command, so each outcome
 * follows from numbers set in the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Xunit;

using GameHost;
using TarotCardGame.Cards;
using TarotCardGame.Core;
using TarotCardGame.EnemyLogic;
using TarotCardGame.Player;
using TarotCardGame.VisualEventQueueSystem;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests {
	public class GameTests : IDisposable {
		/// <summary>
		/// xUnit builds a new GameTests for every test, so each test gets its own Scene.
		/// </summary>
		private readonly Scene scene = new();

		public GameTests() {
			// Settling here lets every test start from the turn-one state that
			// StartingAFightDealsFiveCardsOnTurnOne checks.
			scene.Settle();
		}

		public void Dispose() {
			scene.Unload();
		}

		/// <summary>
		/// These read through the singletons, so they follow whichever fight is current and are not
		/// fixed when the test starts.
		/// </summary>
		private static Player Player => PlayerController.Instance.CurrentPlayer;
		private static Enemy Enemy => EnemyController.Instance.CurrentEnemy;
		private string Notice => scene.UI.turnChangeScreenText.text;

		/// <summary>
		/// damageAmount also carries the count for non-damage effects, such as DrawCards 2,
		/// GainMana 1 and AlterCardCost 5.
		/// </summary>
		private static CardEffect Effect(CardEffectType type, int amount = 0, int duration = 0) {
			return new CardEffect { effectType = type, damageAmount = amount, cardDuration = duration };
		}

		private static EnemyAction Action(EnemyActionType type, int damage = 0, int block = 0) {
			return new EnemyAction { actionType = type, damageAmount = damage, blockGained = block };
		}

		// Gives the first card of the hand the cost and effects the test needs and clicks it; true when it was played
		private bool Play(int cost, params CardEffect[] effects) {
			// The card's data is changed in place, so the card already in hand now has the test's
			// cost and effects.
			var card = scene.HandCards()[0].myCardData;
			card.cardManaCost = cost;
			card.cardEffects = effects.ToList();
			scene.Run("play 1");
			return Player.discardPile.Contains(card);
		}

		// Ends the turn with the enemy's next action set
		private void EndTurn(EnemyAction enemyAction) {
			// This replaces whatever the enemy had planned, so its action is the one the test
			// sets.
			Enemy.myNextAction = enemyAction;
			scene.Run("end");
		}

		[Fact]
		public void StartingAFightDealsFiveCardsOnTurnOne() {
			// A 13-card deck gives 5 cards in hand and 8 in the draw pile.
			Assert.Equal("50", scene.PlayerView.healthText.text);
			Assert.Equal("60", scene.EnemyView.healthText.text);
			Assert.Equal("1 / 1", scene.PlayerView.manaText.text);
			Assert.Equal(5, scene.HandCards().Count);
			Assert.Equal("8", scene.PlayerView.drawPileText.text);
			Assert.Equal("Player Turn 1", Notice);
			Assert.Contains("\"End Turn\"  sprite player-turn", scene.Screen());
			Assert.NotNull(scene.EnemyView.intentView.intentImage.sprite);
		}

		[Fact]
		public void ACardIsPlayedOnlyWhenTheManaPaysForIt() {
			Assert.True(Play(1, Effect(CardEffectType.DealDamage, 7)));
			Assert.Equal("0 / 1", scene.PlayerView.manaText.text);
			Assert.Equal("53", scene.EnemyView.healthText.text);
			Assert.Equal("1", scene.PlayerView.discardPileText.text);

			Assert.False(Play(1, Effect(CardEffectType.DealDamage, 7)));
			Assert.Equal("53", scene.EnemyView.healthText.text);
			Assert.Equal(4, scene.HandCards().Count);
		}

		[Fact]
		public void EndingTheTurnLetsTheEnemyActThenDealsTheNextTurn() {
			// The hand is copied because the live list is emptied and redealt when the turn ends.
			var oldHand = Player.hand.ToList();
			EndTurn(Action(EnemyActionType.DamagePlayer, 4));

			Assert.Equal("46", scene.PlayerView.healthText.text);
			Assert.Equal("Player Turn 2", Notice);
			Assert.Equal("2 / 2", scene.PlayerView.manaText.text);
			Assert.Equal(5, scene.HandCards().Count);
			Assert.All(oldHand, card => Assert.Contains(card, Player.discardPile));
		}

		[Fact]
		public void TheEnemyPlansFromItsHealthBandAndShowsTheIconOfItsIntent() {
			// Each tuple is a health value and the allowed index range in possibleActions. 31
			// picks from 0 to 5, 16 to 30 picks from 6 to 11, and 15 or less picks from 12 to 18.
			foreach (var (health, firstAction, lastAction) in new[] { (31, 0, 5), (30, 6, 11), (16, 6, 11), (15, 12, 18) }) {
				Enemy.currentHealth = health;
				EnemyController.Instance.HandleDetermineAndSetNextAction();
				Assert.InRange(Enemy.possibleActions.IndexOf(Enemy.myNextAction), firstAction, lastAction);
			}

			var intent = scene.EnemyView.intentView;
			var icons = new Dictionary<EnemyActionType, string> {
				[EnemyActionType.DamagePlayer] = "attack", [EnemyActionType.GainBlockSelf] = "defend",
				[EnemyActionType.BuffSelf] = "buff", [EnemyActionType.GainHealthSelf] = "buff", [EnemyActionType.DebuffPlayer] = "debuff",
			};
			foreach (var (type, icon) in icons) {
				intent.BuildAndShowViewFromActionData(Action(type));
				Assert.Equal(icon, intent.intentImage.sprite.name);
			}
		}

		[Fact]
		public void AtFifteenHealthOrLessTheEnemyActsTwice() {
			// After the first end turn, 50 - 3 = 47, so only the 3-damage action lands. A second
			// action is then planned for the following turn.
			Enemy.currentHealth = 15;
			EndTurn(Action(EnemyActionType.DamagePlayer, 3));
			Assert.Equal(47, Player.currentHealth);
			Assert.NotNull(Enemy.myNextActionNext);

			Enemy.myNextActionNext = Action(EnemyActionType.DamagePlayer, 4);
			// Both planned actions land: 47 - 3 - 4 = 40.
			EndTurn(Action(EnemyActionType.DamagePlayer, 3));
			Assert.Equal(40, Player.currentHealth);

			var attack = Action(EnemyActionType.DamagePlayer, 3);
			EnemyController.Instance.AddBuff(Enemy, Effect(CardEffectType.DamageIncrease, 2, 5));
			Enemy.myNextActionNext = attack;
			// The same object fills both slots. With the +2 buff, each hit deals 5, so 40 - 10 =
			// 30, and the object's own damageAmount still reads 3.
			EndTurn(attack);
			Assert.Equal((30, 3), (Player.currentHealth, attack.damageAmount));
		}

		[Fact]
		public void TheFightEndsInVictoryWhenTheEnemyFalls() {
			Enemy.currentHealth = 5;
			Play(1, Effect(CardEffectType.DealDamage, 6));
			Assert.Equal("Victory", Notice);

			// After the victory, ending the turn and playing a paid card both do nothing, and the
			// turn count stays at 1.
			scene.Run("end");
			Player.currentMana = 1;
			Assert.False(Play(1, Effect(CardEffectType.DealDamage, 6)));
			Assert.Equal(1, GameController.Instance.CurrentTurnCount);
		}

		[Fact]
		public void TheFightEndsInDefeatWhenThePlayerFalls() {
			Player.currentHealth = 3;
			EndTurn(Action(EnemyActionType.DamagePlayer, 5));
			Assert.Equal("Defeat", Notice);
			// Health was 3 and the hit was 5, yet the text reads 0, not -2.
			Assert.Equal("0", scene.PlayerView.healthText.text);

			scene.Run("end");
			Assert.Equal(1, GameController.Instance.CurrentTurnCount);
		}

		[Fact]
		public void ShieldsTakeDamageBeforeHealth() {
			EnemyController.Instance.ModifyShield(Enemy, 5);
			// The shield absorbs the whole hit of 3, leaving 2. The next hit of 6 uses those 2 and
			// takes 4 from health: 60 - 4 = 56.
			EnemyController.Instance.ModifyHealth(Enemy, -3);
			Assert.Equal((60, 2), (Enemy.currentHealth, Enemy.currentShield));
			EnemyController.Instance.ModifyHealth(Enemy, -6);
			Assert.Equal((56, 0), (Enemy.currentHealth, Enemy.currentShield));

			PlayerController.Instance.ModifyShield(Player, 5);
			PlayerController.Instance.ModifyHealth(Player, -3);
			Assert.Equal((50, 2), (Player.currentHealth, Player.currentShield));
			PlayerController.Instance.ModifyHealth(Player, -6);
			Assert.Equal((46, 0), (Player.currentHealth, Player.currentShield));
		}

		[Theory]
		[InlineData(CardEffectType.ApplyPassiveToEnemy, 48)]
		[InlineData(CardEffectType.Temperance, 59)]
		public void CardsThatAlterDamageChangeThePlayersAttack(CardEffectType type, int enemyHealth) {
			Player.currentMana = 2;
			// After one of these cards, a 6-damage card takes 12 with ApplyPassiveToEnemy (60 →
			// 48) and 1 with Temperance (60 → 59).
			Play(1, Effect(type, duration: 1));
			Play(1, Effect(CardEffectType.DealDamage, 6));
			Assert.Equal(enemyHealth, Enemy.currentHealth);
		}

		[Fact]
		public void AttackScalingDoublesTheNextAttackThenHalvesTheOneAfter() {
			Player.currentMaxMana = Player.currentMana = 4;
			Play(1, Effect(CardEffectType.AttackScaling, duration: 1));
			// The three 6-damage attacks take 12, then 3, then 6: 60 → 48 → 45 → 39.
			foreach (var enemyHealth in new[] { 48, 45, 39 }) {
				Play(1, Effect(CardEffectType.DealDamage, 6));
				Assert.Equal(enemyHealth, Enemy.currentHealth);
			}
		}

		[Theory]
		[InlineData(CardEffectType.TheMoon, 50)]
		[InlineData(CardEffectType.Temperance, 49)]
		public void CardsThatGuardThePlayerChangeTheEnemysAttack(CardEffectType type, int playerHealth) {
			Play(1, Effect(type, duration: 1));
			// The enemy's 8-damage attack does nothing after TheMoon and deals 1 after Temperance.
			EndTurn(Action(EnemyActionType.DamagePlayer, 8));
			Assert.Equal(playerHealth, Player.currentHealth);
		}

		[Fact]
		public void AlterCardCostNeverBringsACardBelowOneMana() {
			Player.currentMana = 2;
			Play(1, Effect(CardEffectType.AlterCardCost, 5, 1));
			// The reduction of 5 would make the cost 3 - 5 = -2, but it becomes 1, so the last
			// mana pays for the card.
			Assert.True(Play(3));
			Assert.Equal("0 / 1", scene.PlayerView.manaText.text);
		}

		[Fact]
		public void DrawCardsAndGainManaTakeEffectOnTheNextTurnOnly() {
			Player.currentMana = 2;
			Play(1, Effect(CardEffectType.DrawCards, 2, 1));
			Play(1, Effect(CardEffectType.GainMana, 1, 1));
			EndTurn(Action(EnemyActionType.GainBlockSelf));
			// Turn two gets 5 + 2 cards and 2 + 1 mana. On turn three the hand is back to 5 while
			// max mana shows 4.
			Assert.Equal(7, scene.HandCards().Count);
			Assert.Equal("3 / 3", scene.PlayerView.manaText.text);

			EndTurn(Action(EnemyActionType.GainBlockSelf));
			Assert.Equal(5, scene.HandCards().Count);
			Assert.Equal("4 / 4", scene.PlayerView.manaText.text);
		}

		[Fact]
		public void DamageOverTimeHurtsAtTheEndOfEachTurnUntilItExpires() {
			Play(1, Effect(CardEffectType.DamageOverTime, 3, 2));
			PlayerController.Instance.AddDebuff(Player, Effect(CardEffectType.DamageOverTime, 2, 1));
			// GainBlockSelf keeps the enemy from touching the player's health. Only the
			// damage-over-time effects count: the enemy goes 60 → 57 and the player 50 → 48.
			EndTurn(Action(EnemyActionType.GainBlockSelf));
			Assert.Equal((57, 48), (Enemy.currentHealth, Player.currentHealth));

			EndTurn(Action(EnemyActionType.GainBlockSelf));
			Assert.Equal((54, 48), (Enemy.currentHealth, Player.currentHealth));

			EndTurn(Action(EnemyActionType.GainBlockSelf));
			// The enemy's two-turn effect has run out, so health stays at 54.
			Assert.Equal(54, Enemy.currentHealth);
		}

		[Fact]
		public void AnEmptyDrawPileTakesTheDiscardPileBack() {
			// Turn three needs 5 cards with 3 left in the draw pile. The 10 discarded cards come
			// back in, 13 - 5 leaves 8 to draw from, and the discard pile ends empty.
			EndTurn(Action(EnemyActionType.GainBlockSelf));
			EndTurn(Action(EnemyActionType.GainBlockSelf));
			Assert.Equal(5, scene.HandCards().Count);
			Assert.Equal(8, Player.drawPile.Count);
			Assert.Empty(Player.discardPile);
			Assert.Equal("8", scene.PlayerView.drawPileText.text);
		}

		[Fact]
		public void VisualEventsPlayOneAtATimeInOrderWithTheirDelays() {
			var played = new List<(string name, float time)>();
			var queue = VisualEventManager.Instance;
			queue.CreateVisualEvent(() => played.Add(("first", Time.time)), QueuePosition.Back, 0.5f, 1f);
			queue.InsertTimeDelayInQueue(1f);
			queue.CreateVisualEvent(() => played.Add(("last", Time.time)));
			// A Front event jumps ahead of the queued ones, so it plays first.
			queue.CreateVisualEvent(() => played.Add(("front", Time.time)), QueuePosition.Front);
			var start = Time.time;
			scene.Settle();

			Assert.Equal(new[] { "front", "first", "last" }, played.Select(x => x.name));
			Assert.InRange(played[1].time - start, 0.5f, 0.6f);
			// The expected gap of about 2 seconds is the first event's trailing 1 second plus the
			// inserted 1-second delay.
			Assert.InRange(played[2].time - played[1].time, 2f, 2.1f);
		}
	}
}
