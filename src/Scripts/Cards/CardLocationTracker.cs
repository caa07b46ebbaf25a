/*
 * Holds a card's hand slot and visual state, and sets its canvas sorting order either to its slot
 * number in hand or to 500, which draws it above the hand's cards.
 */
using UnityEngine;

namespace TarotCardGame.Cards
{
    public class CardLocationTracker : MonoBehaviour
    {
        private const int FrontSortingOrder = 500;

        [SerializeField] private Canvas canvas;

        public int Slot { get; set; }
        public VisualStates VisualState { get; set; }

        public void BringToFront()
        {
            canvas.sortingOrder = FrontSortingOrder;
        }

        public void SetHandSortingOrder()
        {
            canvas.sortingOrder = Slot;
        }
    }
}
