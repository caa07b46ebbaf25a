/*
 * Inspector-set references to the hand visual and HUD texts, which PlayerController fills through
 * queued visual events.
 */
using UnityEngine;
using TMPro;

using TarotCardGame.Cards;

namespace TarotCardGame.Player {
    public class PlayerView : MonoBehaviour {
        public HandVisual handVisual;
		public TextMeshProUGUI discardPileText;
        public TextMeshProUGUI drawPileText;
        public TextMeshProUGUI manaText;
        public TextMeshProUGUI healthText;
        public TextMeshProUGUI shieldText;
    }
}
