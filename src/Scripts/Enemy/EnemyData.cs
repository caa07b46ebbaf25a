/*
 * Asset made from Unity's Create menu, holding an enemy's name, starting and maximum health, and
 * the action list EnemyController indexes by health band.
 */
using System.Collections.Generic;
using UnityEngine;
using TarotCardGame.VisualEventQueueSystem;

namespace TarotCardGame.EnemyLogic
{
    [CreateAssetMenu]
    public class EnemyData : ScriptableObject
    {
        public string enemyName;
        public int startingHealth;
        public int maxHealthLimit;
        public List<EnemyAction> possibleActions = new List<EnemyAction>();
    }
}
