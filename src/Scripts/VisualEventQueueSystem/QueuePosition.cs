/*
 * Which end of the visual event queue a new event joins.
 */
namespace TarotCardGame.VisualEventQueueSystem {
	public enum QueuePosition {
		Front,
		Back
	}
}
