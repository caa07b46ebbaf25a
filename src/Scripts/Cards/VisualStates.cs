/*
 * The two states a card's tracker can hold; HandVisual sets Hand on reordering.
 */
namespace TarotCardGame.Cards
{
    public enum VisualStates
    {
        Transition,
        Hand
    }
}
