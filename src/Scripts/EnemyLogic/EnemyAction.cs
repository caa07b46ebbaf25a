using System;

namespace TarotCardGame.EnemyLogic {
	/// <summary>
	/// Data that represents the actions an enemy can take.
	/// </summary>
	[Serializable]
	public class EnemyAction {
		/// <summary>
		/// Serializable so Unity can show and store these in inspector lists.
		/// </summary>
		public EnemyActionType actionType;
		public int damageAmount;
		public int blockGained;
	}
}
