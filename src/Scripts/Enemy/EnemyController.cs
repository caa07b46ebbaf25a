/*
 * Keeps the one enemy of a fight and applies changes to its health, shield, buffs and debuffs. It
 * queues the matching text or intent display through VisualEventManager, so screen updates play in
 * order with other visual events. CreateNewEnemyFromData must run first, since most methods read
 * currentEnemy. Each turn an action is picked by health band, stored on the enemy and shown as an
 * intent; ResolveEnemyAction later carries it out against the player or the enemy itself. Health
 * changes pass through debuff modifiers, then the shield, then a clamp and a death check that
 * calls GameController, and timed effects get an expiration turn when added and are purged by
 * RemoveBuffsAndDebuffs.
 */
using UnityEngine;
using TarotCardGame.Utilities;
using TarotCardGame.VisualEventQueueSystem;
using System;
using TarotCardGame.Core;
using TarotCardGame.Cards;
using TarotCardGame.Player;

/// <summary>
/// Enemy Controller handles all changes to enemy state
/// </summary>

namespace TarotCardGame.EnemyLogic
{
    public class EnemyController : Singleton<EnemyController>
    {
        [Header("Data Files")]
        [SerializeField] private EnemyData enemyToFight;

        [Space(20)]
        [Header("Scene Components Files")]
        [SerializeField] private EnemyView enemyView;

        /// <summary>
        /// Null until CreateNewEnemyFromData runs; the health, action and effect methods
        /// dereference it.
        /// </summary>
        private Enemy currentEnemy;

        public Enemy CurrentEnemy
        {
            get { return currentEnemy; }
        }
        public EnemyView EnemyView
        {
            get { return enemyView; }
        }

        public EnemyData EnemyToFight
        {
            get { return enemyToFight; }
        }
        public void CreateNewEnemyFromData(EnemyData data)
        {
            currentEnemy = new Enemy();
            currentEnemy.myDataFile = data;
            currentEnemy.currentHealth = data.startingHealth;
            // Writes straight to the text instead of queuing a visual event, so the starting
            // health shows at once.
            AutoUpdateHealthGUI(currentEnemy.currentHealth.ToString());
            currentEnemy.maxHealthLimit = data.maxHealthLimit;
            // Assigns the asset's list itself, not a copy, so the enemy and the asset share one
            // list.
            currentEnemy.possibleActions = data.possibleActions;
        }

        // passive damage taken is doubled,
        // temperance card sets damage taken to 1.
        public void ModifyHealth(Enemy enemy, int healthGainedOrLost)
        {

            // Debuff enemy takes double damage when lost this turn.
            foreach (var effect in enemy.debuffs)
            {
                // Each matching debuff applies in list order, so order matters: a loss of 5 with
                // the passive debuff then Temperance becomes -10 then -1, while Temperance then
                // the passive gives -1 then -2. Healing skips both.
                if (effect.effectType == CardEffectType.ApplyPassiveToEnemy && healthGainedOrLost < 0)
                {
                    healthGainedOrLost *= 2;
                }
                if (effect.effectType == CardEffectType.Temperance && healthGainedOrLost < 0)
                {
                    healthGainedOrLost = -1;
                }
            }

            // block 
            if (enemy.currentShield != 0 && healthGainedOrLost < 0)
            {
                // The shield absorbs losses first: a loss of 3 against 4 shield leaves 1 shield
                // and no health damage, while a loss of 7 against 4 shield is cut to -3 and the
                // shield is cleared.
                if(Mathf.Abs(healthGainedOrLost) <= enemy.currentShield)
                {
                    ModifyShield(enemy, healthGainedOrLost);
                    healthGainedOrLost = 0;
                }
                else
                {
                    healthGainedOrLost += enemy.currentShield;
                    DestroyShield(enemy);
                    // The shield is already 0 here, so this passes 0, which ModifyShield treats as
                    // a reset, and queues the shield text refresh.
                    ModifyShield(enemy, enemy.currentShield);
                }
            }


            Debug.Log("EnemyController.ModifyHealth() called");
            // Positive values heal and negative values damage; the result is then clamped to the
            // range 0 through maxHealthLimit.
            enemy.currentHealth += healthGainedOrLost;
            if (enemy.currentHealth < 0)
            {
                enemy.currentHealth = 0;
            }
            else if (enemy.currentHealth > enemy.maxHealthLimit)
            {
                enemy.currentHealth = enemy.maxHealthLimit;
            }

            // The string is captured now, so the queued event shows this value even if health
            // changes again before it plays.
            String healthString = enemy.currentHealth.ToString();
            VisualEventManager.Instance.CreateVisualEvent(() => { AutoUpdateHealthGUI(healthString); });

            //check for win/death
            if (enemy.currentHealth <= 0)
            {
                // Fires once health is 0 after clamping; every call that leaves health at 0 calls
                // HandleEnemyDeath again.
                Singleton<GameController>.Instance.HandleEnemyDeath();
            }
        }

        private void AutoUpdateHealthGUI(string value)
        {
            EnemyView.healthText.text = value;
        }

        public void DestroyShield(Enemy enemy)
        {
            enemy.currentShield = 0;
        }

        public void ModifyShield(Enemy enemy, int shieldGained)
        {
            // Zero clears the shield instead of adding nothing; other values are added, with no
            // floor at 0 here, and ModifyHealth passes only losses no larger than the current
            // shield.
            if (shieldGained == 0)
            {
                enemy.currentShield = 0;
            }
            else
            {
                enemy.currentShield += shieldGained;
            }

            String shieldString = enemy.currentShield.ToString();
            VisualEventManager.Instance.CreateVisualEvent(() => { AutoUpdateShieldGUI(shieldString); });
        }

        private void AutoUpdateShieldGUI(string value)
        {
            EnemyView.shieldText.text = value;
        }

        // DoT for enemy
        public void CheckForDamageOverTimeDebuffs()
        {
            // Sums damageAmount over every DamageOverTime debuff (debuffs of 2 and 3 make 5) and
            // applies it as one loss through ModifyHealth, so doubling, Temperance and the shield
            // act on the total. With no such debuff it passes 0 and health is unchanged.
            int DoTAmount = 0;
            foreach (var buff in currentEnemy.debuffs)
            {
                if (buff.effectType == CardEffectType.DamageOverTime)
                {
                    DoTAmount += buff.damageAmount;
                }
            }
            Debug.Log("DoT - " + DoTAmount);
            ModifyHealth(currentEnemy, -DoTAmount);

            // ModifyHealth has already queued a refresh and checked for death; these lines queue
            // the refresh again and repeat the check on the same health.
            String healthString = currentEnemy.currentHealth.ToString();
            VisualEventManager.Instance.CreateVisualEvent(() => { AutoUpdateHealthGUI(healthString); });

            if (currentEnemy.currentHealth <= 0)
            {
                Singleton<GameController>.Instance.HandleEnemyDeath();
            }
        }

        /// <summary>
        /// Picks the next action from a band of possibleActions by current health: above 30 uses
        /// NumberBetween(0, 5), 16 to 30 uses (6, 11), 15 or less uses (12, 18); health 20, for
        /// example, draws from the middle band. The asset list must be ordered by band and long
        /// enough for the highest index the last call can return. The pick is stored as
        /// myNextAction and its intent display is queued.
        /// </summary>
        public void HandleDetermineAndSetNextAction()
        {
            EnemyAction nextAction;
            if (currentEnemy.currentHealth > 30)
            {
                nextAction = currentEnemy.possibleActions[RandomGenerator.NumberBetween(0, 5)];
                currentEnemy.myNextAction = nextAction;
            }
            else if (currentEnemy.currentHealth <= 30 && currentEnemy.currentHealth > 15)
            {
                nextAction = currentEnemy.possibleActions[RandomGenerator.NumberBetween(6, 11)];
                currentEnemy.myNextAction = nextAction;
            }
            else
            {
                nextAction = currentEnemy.possibleActions[RandomGenerator.NumberBetween(12, 18)];
                currentEnemy.myNextAction = nextAction;
            }
            VisualEventManager.Instance.CreateVisualEvent(() => { enemyView.intentView.BuildAndShowViewFromActionData(nextAction); });
        }

        /// <summary>
        /// Same band choice as HandleDetermineAndSetNextAction, but stored in myNextActionNext for
        /// ResolveEnemyActionNext, and no intent display is queued, so this action is not shown.
        /// </summary>
        public void HandleDetermineAndSetNextActionNext()
        {
            EnemyAction nextAction;
            if (currentEnemy.currentHealth > 30)
            {
                nextAction = currentEnemy.possibleActions[RandomGenerator.NumberBetween(0, 5)];
                currentEnemy.myNextActionNext = nextAction;
               
            }
            else if (currentEnemy.currentHealth <= 30 && currentEnemy.currentHealth > 15)
            {
                nextAction = currentEnemy.possibleActions[RandomGenerator.NumberBetween(6, 11)];
                currentEnemy.myNextActionNext = nextAction;
               
            }
            else
            {
                nextAction = currentEnemy.possibleActions[RandomGenerator.NumberBetween(12, 18)];
                currentEnemy.myNextActionNext = nextAction;
               
            }
        }

        public void ResolveEnemyAction()
        {
            // Reads the action stored by HandleDetermineAndSetNextAction; it is not cleared here,
            // so it stays until the next pick overwrites it.
            EnemyAction nextAction = CurrentEnemy.myNextAction;
            //check for intent type and then get value
            if (nextAction.actionType == EnemyActionType.DamagePlayer)
            {
                //damage player
                int damageAmount = nextAction.damageAmount;
                // Every DamageIncrease buff adds its damageAmount: a base of 6 with buffs of 2 and
                // 3 deals 11 to the player.
                foreach (var buff in currentEnemy.buffs)
                {
                    // check for damage increase
                    if (buff.effectType == CardEffectType.DamageIncrease)
                    {
                        damageAmount += buff.damageAmount;
                    }
                }
                Singleton<PlayerController>.Instance.ModifyHealth(Singleton<PlayerController>.Instance.CurrentPlayer, -damageAmount);
                Debug.Log("Enemy action damage, damage amount  =  " + damageAmount);
            }
            else if (nextAction.actionType == EnemyActionType.BuffSelf)
            {
                //buff self
                CardEffect ce = new CardEffect();
                // The action's damageAmount is reused as the buff's duration in turns, while the
                // bonus itself is rolled by NumberBetween(1, 3).
                ce.cardDuration = nextAction.damageAmount;
                ce.damageAmount = RandomGenerator.NumberBetween(1, 3);
                ce.effectType = CardEffectType.DamageIncrease;
                // AddBuff recomputes this same expiration from currentTurnCount.
                ce.cardExpiration = Singleton<GameController>.Instance.currentTurnCount + ce.cardDuration;
                Singleton<EnemyController>.Instance.AddBuff(currentEnemy, ce);
                Debug.Log("Enemy action buff, damage increased by  " + nextAction.damageAmount);
            }
            else if (nextAction.actionType == EnemyActionType.DebuffPlayer)
            {
                //debuff player
                if (RandomGenerator.NumberBetween(1, 2) == 1)
                {
                    // When NumberBetween(1, 2) returns 1, the player gets a damage-over-time
                    // debuff whose duration comes from the action's damageAmount and whose
                    // per-turn damage is rolled.
                    CardEffect debuffCard = new CardEffect();
                    debuffCard.cardDuration = nextAction.damageAmount;
                    debuffCard.damageAmount = RandomGenerator.NumberBetween(1, 3);
                    debuffCard.effectType = CardEffectType.DamageOverTime;
                    Singleton<PlayerController>.Instance.AddDebuff(Singleton<PlayerController>.Instance.CurrentPlayer, debuffCard);
                    Debug.Log("Enemy action Damage over time, damage amount =  " + nextAction.damageAmount);
                }
                else
                {
                    // Otherwise a one-turn Temperance effect is built, and the same object goes
                    // into both the player's and the enemy's debuff lists; on the enemy side
                    // ModifyHealth turns any loss into 1 while it lasts.
                    CardEffect debuffCard = new CardEffect();
                    debuffCard.cardDuration = 1;
                    debuffCard.damageAmount = 1;
                    debuffCard.effectType = CardEffectType.Temperance;
                    Singleton<PlayerController>.Instance.AddDebuff(Singleton<PlayerController>.Instance.CurrentPlayer, debuffCard);
                    Singleton<EnemyController>.Instance.AddDebuf(currentEnemy, debuffCard);
                    Debug.Log("Enemy action Temperance card");
                }

            }
            else if (nextAction.actionType == EnemyActionType.GainBlockSelf)
            {
                
                //add shield to self
                ModifyShield(Singleton<EnemyController>.Instance.currentEnemy, nextAction.blockGained);
                
            }
            else if (nextAction.actionType == EnemyActionType.GainHealthSelf)
            {
                // A positive damageAmount heals here; ModifyHealth caps it at maxHealthLimit and
                // skips the shield step because the value is not negative.
                Singleton<EnemyController>.Instance.ModifyHealth(currentEnemy, nextAction.damageAmount);
                
            }
        }

        public void ResolveEnemyActionNext()
        {
            EnemyAction nextAction = CurrentEnemy.myNextActionNext;
            // Returns when nothing is stored; the field is cleared before resolving, so each
            // stored action runs at most once.
            if (nextAction == null)
            {
                return;
            }
            CurrentEnemy.myNextActionNext = null;
            //check for intent type and then get value
            if (nextAction.actionType == EnemyActionType.DamagePlayer)
            {
                //damage player
                int damageAmount = nextAction.damageAmount;
                // Same damage bonus from DamageIncrease buffs as in ResolveEnemyAction.
                foreach (var buff in currentEnemy.buffs)
                {
                    // check for damage increase
                    if (buff.effectType == CardEffectType.DamageIncrease)
                    {
                        damageAmount += buff.damageAmount;
                    }
                }
                Singleton<PlayerController>.Instance.ModifyHealth(Singleton<PlayerController>.Instance.CurrentPlayer, -damageAmount);
                Debug.Log("Enemy action damage, damage amount  =  " + damageAmount);
            }
            else if (nextAction.actionType == EnemyActionType.BuffSelf)
            {
                //buff self
                CardEffect ce = new CardEffect();
                ce.cardDuration = nextAction.damageAmount;
                ce.damageAmount = RandomGenerator.NumberBetween(1, 3);
                ce.effectType = CardEffectType.DamageIncrease;
                ce.cardExpiration = Singleton<GameController>.Instance.currentTurnCount + ce.cardDuration;
                Singleton<EnemyController>.Instance.AddBuff(currentEnemy, ce);
                Debug.Log("Enemy action buff, damage increased by  " + nextAction.damageAmount);
            }
            else if (nextAction.actionType == EnemyActionType.DebuffPlayer)
            {
                //debuff player
                if (RandomGenerator.NumberBetween(1, 2) == 1)
                {
                    CardEffect debuffCard = new CardEffect();
                    debuffCard.cardDuration = nextAction.damageAmount;
                    debuffCard.damageAmount = RandomGenerator.NumberBetween(1, 3);
                    debuffCard.effectType = CardEffectType.DamageOverTime;
                    Singleton<PlayerController>.Instance.AddDebuff(Singleton<PlayerController>.Instance.CurrentPlayer, debuffCard);
                    Debug.Log("Enemy action Damage over time, damage amount =  " + nextAction.damageAmount);
                }
                else
                {
                    CardEffect debuffCard = new CardEffect();
                    debuffCard.cardDuration = 1;
                    debuffCard.damageAmount = 1;
                    debuffCard.effectType = CardEffectType.Temperance;
                    Singleton<PlayerController>.Instance.AddDebuff(Singleton<PlayerController>.Instance.CurrentPlayer, debuffCard);
                    Singleton<EnemyController>.Instance.AddDebuf(currentEnemy, debuffCard);
                    Debug.Log("Enemy action Temperance card");
                }

            }
            else if (nextAction.actionType == EnemyActionType.GainBlockSelf)
            {
                
                //add shield to self
                Singleton<EnemyController>.Instance.ModifyShield(Singleton<EnemyController>.Instance.currentEnemy, nextAction.blockGained);
                // This branch also adds the action's damageAmount to health, so a block action
                // with a nonzero damageAmount changes the enemy's health too.
                Singleton<EnemyController>.Instance.ModifyHealth(currentEnemy,nextAction.damageAmount);
                Debug.Log("Enemy action Gain Block, shield gained =  " + nextAction.blockGained);
            }
            else if (nextAction.actionType == EnemyActionType.GainHealthSelf)
            {
                Singleton<EnemyController>.Instance.ModifyHealth(currentEnemy, nextAction.damageAmount);
                // Also applies blockGained to the shield; a blockGained of 0 clears the shield,
                // since ModifyShield treats 0 as a reset.
                Singleton<EnemyController>.Instance.ModifyShield(Singleton<EnemyController>.Instance.currentEnemy, nextAction.blockGained);
                Debug.Log("Enemy action Gain Health, health gained =  " + nextAction.damageAmount);
                
            }

        }

        /// <summary>
        /// Stamps the expiration as current turn plus duration: added on turn 3 with duration 2, it
        /// expires at turn 5.
        /// </summary>
        public void AddDebuf(Enemy enemy, CardEffect effect)
        {
            effect.cardExpiration = Singleton<GameController>.Instance.currentTurnCount;
            effect.cardExpiration += effect.cardDuration;
            enemy.debuffs.Add(effect);
            Debug.Log("Added debuff to the enemy, expiration - " + effect.cardExpiration);
        }

        /// <summary>
        /// Same expiration rule as AddDebuf, for the buffs list that ResolveEnemyAction reads for
        /// damage bonuses.
        /// </summary>
        public void AddBuff(Enemy enemy, CardEffect effect)
        {
            effect.cardExpiration = Singleton<GameController>.Instance.currentTurnCount;
            effect.cardExpiration += effect.cardDuration;
            enemy.buffs.Add(effect);

        }

        /// <summary>
        /// Drops every buff and debuff whose expiration is at or before roundCount; an effect
        /// expiring at 5 goes on a call with 5 or later, and one with duration 0 goes on the first
        /// call for the turn it was added.
        /// </summary>
        public void RemoveBuffsAndDebuffs(int roundCount)
        {
            currentEnemy.buffs.RemoveAll(x => x.cardExpiration <= roundCount);

            currentEnemy.debuffs.RemoveAll(x => x.cardExpiration <= roundCount);
        }
    }
}
