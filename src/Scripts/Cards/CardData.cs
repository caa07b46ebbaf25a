/*
 * Asset for one card: name, text, art, material, mana cost, played sound and an ordered effect
 * list that starts empty.
 */
using System.Collections.Generic;
using UnityEngine;
using TarotCardGame.Audio;

namespace TarotCardGame.Cards
{
    [CreateAssetMenu]
    public class CardData : ScriptableObject
    {
        public string cardName;
        public string cardDescription;
        public Sprite cardSprite;
        public Material cardMaterial;
        public int cardManaCost;
        public AudioModel onPlayedSFX;
        public List<CardEffect> cardEffects = new List<CardEffect>();
    }
}
