/*
 * Shows the full-screen turn-change banner: each call fades a message in over 0.25 s, holds it for
 * 1 s, fades it out over 0.25 s and then hides the parent.
 */
using TMPro;

using UnityEngine;

using DG.Tweening;
using TarotCardGame.Utilities;

namespace TarotCardGame.UI {
	public class UIController : Singleton<UIController> {

		#region Properties

		[Header("Core Components")]
		[SerializeField]
		private EndTurnButton endTurnButton = null;

		public EndTurnButton EndTurnButton => endTurnButton;

		#endregion

		#region Fields

		[Header("Turn Change Screen Components")]

		public GameObject turnChangeScreenParent;
		public CanvasGroup turnChangeScreenCg;
		public TextMeshProUGUI turnChangeScreenText;

		#endregion

		public void DoTurnChanceNotification(string message) {
			turnChangeScreenParent.SetActive(true);
			// Stopping fades still running on the canvas group and resetting alpha to 0 lets a new
			// message restart its fade from hidden.
			turnChangeScreenCg.DOKill();
			turnChangeScreenCg.alpha = 0;

			turnChangeScreenText.text = message;

			// Use dotweening to create a seq which fades in and then fades out.
			var notificationSequence = DOTween.Sequence();
			notificationSequence.Append(turnChangeScreenCg.DOFade(1f, 0.25f));
			notificationSequence.AppendInterval(1f);
			notificationSequence.Append(turnChangeScreenCg.DOFade(0, 0.25f));
			notificationSequence.OnComplete(() => {
				turnChangeScreenParent.SetActive(false);
			});
		}
	}
}
