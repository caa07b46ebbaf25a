/*
 * Forwards clicks to GameController, which ignores them outside the player's turn. It also swaps a
 * highlight colour on hover and crossfades between the player-turn and enemy-turn sprites when
 * turn changes are queued.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

using TarotCardGame.Core;
using TarotCardGame.Utilities;

namespace TarotCardGame.UI {

	public class EndTurnButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

		[Header("Components")]
		[SerializeField]
		private TextMeshProUGUI buttonText = null;
		[SerializeField]
		private Image backgroundImage = null;

		[Space(20)]
		[Header("Sprites")]
		[SerializeField]
		private Sprite enemyTurnSprite = null;
		[SerializeField]
		private Sprite playerTurnSprite = null;

		[Space(20)]
		[Header("Colours")]
		[SerializeField]
		private Color normalColour = default;
		[SerializeField]
		private Color highlightColour = default;


		#region Event handling Functions

		
		public void OnPointerClick(PointerEventData eventData) {
			Singleton<GameController>.Instance.OnEndTurnButtonClicked();	
		}

		public void OnPointerEnter(PointerEventData eventData) {
			// Hover only changes the tint, and exit restores normalColour regardless of whose turn
			// it is.
			backgroundImage.color = highlightColour;
		}

		public void OnPointerExit(PointerEventData eventData) {
			backgroundImage.color = normalColour;	
		}

		#endregion


		#region Animation Functions (Tweening)

		public void AnimateToPlayerTurnState() {
			buttonText.text = "End Turn";	
			// DOKill stops any crossfade still running on the image, so two quick turn changes do
			// not tween over each other.
			backgroundImage.DOKill();
			backgroundImage.DOCrossfadeImage(playerTurnSprite, 0.5f);
		}

		public void AnimateToEnemyTurnState() {
			buttonText.text = "Enemy Turn";
			backgroundImage.DOKill();
			backgroundImage.DOCrossfadeImage(enemyTurnSprite, 0.5f);
		}

		#endregion
	}
}
