/*
 * Shows the enemy's planned action: it resets its canvas group and fades it in with DOTween, picks
 * an icon by action type, and shows a number only for damage or block actions.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

namespace TarotCardGame.EnemyLogic
{
    public class IntentView : MonoBehaviour
    {
        [Header("Components")]
        public CanvasGroup cg;
        public TextMeshProUGUI intentText;
        public Image intentImage;

        [Space(20)]
        [Header("Sprite Files")]
        public Sprite attackSprite;
        public Sprite defendSprite;
        public Sprite buffSprite;
        public Sprite debuffSprite;

        public void BuildAndShowViewFromActionData(EnemyAction data)
        {
            //disappear, clear image, and text
            cg.alpha = 0;
            // Stops any tween still running on the group, so an earlier fade cannot override this
            // reset to zero.
            cg.DOKill();
            intentText.gameObject.SetActive(false);

            //slowly appear while filling text 

            cg.DOFade(1, 1);

            // BuffSelf, GainHealthSelf and any other type fall through to the buff icon.
            intentImage.sprite = data.actionType switch
            {
                EnemyActionType.DamagePlayer => attackSprite,
                EnemyActionType.GainBlockSelf => defendSprite,
                EnemyActionType.DebuffPlayer => debuffSprite,
                _ => buffSprite
            };

            // if the intent does damage!
            if (data.actionType == EnemyActionType.DamagePlayer)
            {
                // Other action types keep the text hidden, as it was switched off at the start of
                // the method.
                intentText.gameObject.SetActive(true);
                intentText.text = data.damageAmount.ToString();
            }
            else if (data.actionType == EnemyActionType.GainBlockSelf)
            {
                intentText.gameObject.SetActive(true);
                intentText.text = data.blockGained.ToString();
            }
        }
    }
}
