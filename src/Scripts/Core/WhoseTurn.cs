/*
 * The two sides whose turn it can be; Player is the default value.
 */
namespace TarotCardGame.Core {
	public enum WhoseTurn {
		Player,
		Enemy
	}
}
