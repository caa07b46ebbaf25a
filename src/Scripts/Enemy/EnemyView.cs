/*
 * Scene component holding the health text, shield text and intent display that EnemyController
 * writes to.
 */
using UnityEngine;
using TMPro;

namespace TarotCardGame.EnemyLogic
{
    public class EnemyView : MonoBehaviour
    {
        public TextMeshProUGUI healthText;
        public IntentView intentView;

        public TextMeshProUGUI shieldText;
    }
}
