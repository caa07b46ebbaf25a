/*
 * The kinds of action an enemy can take; DamagePlayer is the default value.
 */
namespace TarotCardGame.EnemyLogic {
	public enum EnemyActionType {
		DamagePlayer,
		BuffSelf,
		DebuffPlayer,
		GainBlockSelf,
		GainHealthSelf
	}
}
