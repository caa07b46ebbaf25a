/*
 * Shows one card and plays it when clicked. A click is ignored unless it is the player's turn, the
 * view has card data and that card is in the current player's hand. Even then, the card controller
 * must report it playable before it is played from the hand. SetCard changes only the face image's
 * material.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using TarotCardGame.Core;
using TarotCardGame.Player;

namespace TarotCardGame.Cards
{
    public class CardViewModel : MonoBehaviour, IPointerClickHandler
    {
        [Header("Card Data")]
        public Card myCardData;
        public CardViewModel myPreviewCard;

        [Space(20)]
        [Header("Components")]
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI descriptionText;
        public TextMeshProUGUI manaText;
        public TextMeshPro descriptionText3D;
        public TextMeshPro manaText3D;
        public Image graphicImage;
        [SerializeField] private Image cardFace;

        [Space(20)]
        [Header("Scene Components")]
        public Transform movementParent;
        public CardLocationTracker locationTracker;

        public void SetCard(Material material)
        {
            cardFace.material = material;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            var player = PlayerController.Instance.CurrentPlayer;
            if (GameController.Instance.WhoseTurn != WhoseTurn.Player || myCardData == null || !player.hand.Contains(myCardData))
            {
                return;
            }

            if (CardController.Instance.IsCardPlayable(myCardData, player))
            {
                CardController.Instance.PlayCardFromHand(myCardData);
            }
        }
    }
}
