/*
 * Plain data for one player's health, mana, shield, card piles and active effects, which
 * PlayerController changes and clamps against maxHealthLimit and maxManaLimit.
 */
using System.Collections.Generic;

using TarotCardGame.Cards;

namespace TarotCardGame.Player {
	public class Player {
		public int currentHealth;
		public int maxHealthLimit = 50;
		public int currentMana;
		public int currentMaxMana;
		public int maxManaLimit = 20;
		public int currentShield;

		public List<Card> drawPile = new();
		public List<Card> discardPile = new();
		public List<Card> hand = new();

		public List<CardEffect> buffs = new();
		public List<CardEffect> debuffs = new();
	}
}
