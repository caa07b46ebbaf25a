using System.Collections.Generic;
using UnityEngine;
using TarotCardGame.Player;
using TarotCardGame.Audio;

namespace TarotCardGame.Cards
{
    /// <summary>
    /// A card's runtime state. The fields below are filled from cardDataFile, and owner and cardVM
    /// link it to the player holding it and to its view.
    /// </summary>
    public class Card
    {
        //The card's blank model
        public CardData cardDataFile;

        //The person holding the card
        public Player.Player owner;

        //The card's game view
        public CardViewModel cardVM;

        //pulled from the data file
        public string cardName;
        public Sprite cardSprite;
        public string cardDescription;
        public int cardManaCost;
        /// <summary>
        /// Starts as an empty list, not null, so code can loop over a card that has no effects.
        /// </summary>
        public List<CardEffect> cardEffects = new List<CardEffect>();
        public Material cardMaterial;
        public AudioModel onPlayedSFX;

    }
}
