/*
 * Plain data for one enemy. GameController reads currentHealth and, at 15 or less, gives the enemy
 * a second chosen and resolved action.
 */
using System.Collections.Generic;
using TarotCardGame.Cards;

namespace TarotCardGame.EnemyLogic {
	public class Enemy {
		public EnemyData myDataFile;
		
		public int currentHealth;
		public int maxHealthLimit;
		public int currentShield;
		public EnemyAction myNextAction;
		public EnemyAction myNextActionNext;

		public List<EnemyAction> possibleActions = new();

		public List<CardEffect> buffs = new();
		public List<CardEffect> debuffs = new();
	}
}
