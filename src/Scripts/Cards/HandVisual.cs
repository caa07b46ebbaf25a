/*
 * Keeps the hand's card objects in order and tweens each one to the slot for its position. A new
 * card goes in at position 0, pushing the rest one slot on, and removing a card closes the gap.
 * Either way, only cards whose tracker slot changed get a new slot, the hand state, a sorting
 * order and a move.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace TarotCardGame.Cards
{
    public class HandVisual : MonoBehaviour
    {
        [Header("Scene Components")]
        public Transform DeckTransform;
        public Transform DiscardPileTransform;
        public HandSlots slots;

        [Space(20)]
        [Header("Card Properties")]
        [SerializeField] private float cardMoveSpeed = 0.3f;

        private readonly List<GameObject> cardsInHand = new List<GameObject>();

        public void AddCard(GameObject card)
        {
            cardsInHand.Insert(0, card);
            // Parented to the slot container with its world position kept, so the move starts
            // where the card already is.
            card.transform.SetParent(slots.transform);
            PlaceCardsOnNewSlots();
        }

        public void RemoveCard(GameObject card)
        {
            cardsInHand.Remove(card);
            PlaceCardsOnNewSlots();
        }

        private void PlaceCardsOnNewSlots()
        {
            for (int i = 0; i < cardsInHand.Count; i++)
            {
                var tracker = cardsInHand[i].GetComponentInChildren<CardLocationTracker>();
                if (tracker.Slot == i)
                {
                    continue;
                }

                tracker.Slot = i;
                tracker.VisualState = VisualStates.Hand;
                tracker.SetHandSortingOrder();
                cardsInHand[i].transform.DOLocalMove(slots.Children[i].localPosition, cardMoveSpeed);
            }
        }
    }
}
