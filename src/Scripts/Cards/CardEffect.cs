/*
 * One serialized card effect: its kind, an amount, two more integer settings and a particle
 * system.
 */
using System;
using UnityEngine;

namespace TarotCardGame.Cards
{
    [Serializable]
    public class CardEffect
    {
        public CardEffectType effectType;
        public int damageAmount;
        public int cardDuration;
        public int cardExpiration;
        public ParticleSystem vfx;
    }
}
