/*
 * Runs the player's cards through deck building, drawing, playing and discarding, and keeps the
 * data piles on the current player in step with the card view models on screen. Pile and hand
 * changes happen at once on the Player's lists. Every visible result (count labels, spawned cards,
 * fly-out animations, sounds) goes onto the VisualEventManager queue, so the screen catches up in
 * order. Playing a card deducts its modified mana cost, moves it to the discard pile, detaches its
 * view model, then resolves each of its effects against the current player and enemy. Buffs and
 * debuffs stored on the player feed back into later draws, costs and damage.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TarotCardGame.Audio;
using TarotCardGame.EnemyLogic;
using TarotCardGame.Player;
using TarotCardGame.Utilities;
using TarotCardGame.VisualEventQueueSystem;
using TMPro;
using UnityEngine;

namespace TarotCardGame.Cards
{
    public class CardController : Singleton<CardController>
    {
        [Header("Prefabs Properties")]
        [SerializeField]
        private GameObject PlayableCardPrefab;

        [Space(20)]
        [Header("Card Properties")]
        [SerializeField]
        private float cardTransistionSpeed;

        [Space(20)]
        [Header("Card Library Properties")]
        [SerializeField]
        private CardData[] playerDeckData;
        public CardData[] PlayerDeckData { get { return this.playerDeckData; } }

        [Space(20)]
        [Header("Card Movement Locations")]
        [SerializeField]
        private Transform[] discardToDrawAnimPath;

        [Space(20)]
        [Header("Scene Components")]
        [SerializeField]
        private TablePlayArea table;
        public TablePlayArea Table {  get { return this.table; } }

        /// <summary>
        /// Copies the display and cost fields from the asset into a fresh Card. The effects go into
        /// a new list, so adding to or removing from this card's list never touches the asset's
        /// array. Each entry is whatever ObjectCloner.CloneJSON returns for the asset's effect.
        /// </summary>
        private Card CreateCardFromCardData(CardData data)
        {
            var newCard = new Card();
            newCard.cardDataFile = data;
            newCard.cardName  = data.cardName;
            newCard.cardMaterial = data.cardMaterial;
            newCard.cardDescription = data.cardDescription;
            newCard.cardSprite = data.cardSprite;
            newCard.cardManaCost = data.cardManaCost;
            newCard.onPlayedSFX = data.onPlayedSFX;
            newCard.cardEffects = new List<CardEffect>();
            foreach (CardEffect effect in data.cardEffects)
            {
                newCard.cardEffects.Add(TarotCardGame.Utilities.ObjectCloner.CloneJSON(effect));
            }

            return newCard;
        }

        /// <summary>
        /// Spawns the prefab at the given world position, links card and view model both ways, then
        /// paints it. Linking comes first so the view model already knows its card while its
        /// appearance is set.
        /// </summary>
        private CardViewModel BuildCardViewModelForCard(Card card, Vector3 position)
        {
            Debug.Log("CardController.BuildCardViewModelFromCard() called...");
            var cardVM = Instantiate(this.PlayableCardPrefab ,position, Quaternion.identity).GetComponentInChildren<CardViewModel>();

            ConnectCardWithCardViewModel(card, cardVM);
            SetUpCardViewModelAppearanceFromCard(cardVM, card);

            return cardVM;
        }

        /// <summary>
        /// The mana label shows the modified cost from GetCardManaCost, not the raw cardManaCost,
        /// so active cost buffs and debuffs show as soon as the card appears.
        /// </summary>
        private void SetUpCardViewModelAppearanceFromCard(CardViewModel cardVM, Card card)
        {
            if(cardVM == null)
            {
                Debug.LogWarning("SetUpCardViewModelAppearanceFromCard() view model is null!");
            }
            SetCardViewModelNameText(cardVM, card.cardName);
            SetCardViewModelDescriptionText(cardVM, card.cardDescription);
            SetCardViewModelManaText(card, cardVM, GetCardManaCost(card).ToString());
            SetCardViewModelGraphicImage(cardVM, card.cardSprite);
            cardVM.SetCard(card.cardMaterial);
        }

        /// <summary>
        /// The two-way link lets play code reach the view from the Card (card.cardVM) and lets
        /// view-side code reach the Card (myCardData).
        /// </summary>
        private void ConnectCardWithCardViewModel(Card card, CardViewModel cardVM)
        {
            card.cardVM = cardVM;
            cardVM.myCardData = card;
        }

        /// <summary>
        /// Unlinks without failing on nulls. PlayCardFromHand uses it once a card is played, so the
        /// card in the discard pile no longer points at a view model that its animation is about to
        /// destroy.
        /// </summary>
        private void DisconnectCardAndCardViewModel(Card card, CardViewModel cardVM)
        {
            if (card != null)
            {
                card.cardVM = null;
            }

            if(cardVM != null)
            {
                cardVM.myCardData = null;
            }
        }

        /// <summary>
        /// Moves the current player's deck list into the draw pile, then shuffles once at the end.
        /// Each add also queues a draw-count label update, so a 20-card deck queues 20 label events
        /// that count up from 1 to 20.
        /// </summary>
        public void BuildPlayerDeckOnNewGameStart()
        {
            var player = PlayerController.Instance.CurrentPlayer;
           foreach(CardData data in this.PlayerDeckData)
            {
                var newCard = this.CreateCardFromCardData(data);

                this.AddCardToDrawPile(player, newCard);
            }

            player.drawPile.Shuffle();
        }

        public void OnPlayerNewTurnStart()
        {
            DrawCardsOnTurnStart();
        }

        public void OnPlayerTurnEnd()
        {
            DiscardHandOnTurnEnd();
        }

        /// <summary>
        /// Writes to this view, then recurses into its preview card if there is one, so the preview
        /// stays identical; the recursion follows any chain of preview cards.
        /// </summary>
        private void SetCardViewModelNameText(CardViewModel cvm, string name)
        {
            cvm.nameText.text = name;

            if(cvm.myPreviewCard != null)
            {
                this.SetCardViewModelNameText(cvm.myPreviewCard, name);
            }
        }

        private void SetCardViewModelDescriptionText(CardViewModel cvm, string description)
        {
            cvm.descriptionText.text = description;
            // The 3D description label is optional; Unity's bool check skips it when it is
            // unassigned.
            if (cvm.descriptionText3D)
            {
                cvm.descriptionText3D.text = description;
            }

            if (cvm.myPreviewCard != null)
            {
                this.SetCardViewModelDescriptionText(cvm.myPreviewCard, description);
            }
        }

        /// <summary>
        /// Here the recursion into the preview card only happens when a card is supplied.
        /// </summary>
        private void SetCardViewModelManaText(Card card, CardViewModel cvm, string manaCost)
        {
            cvm.manaText.text = manaCost;
            if (card != null)
            {
                cvm.manaText.text = manaCost;
                if (cvm.manaText3D)
                {
                    cvm.manaText3D.text = manaCost;
                }
                if (cvm.myPreviewCard != null)
                {
                    this.SetCardViewModelManaText(card, cvm.myPreviewCard, manaCost);
                }
            }
        }

        private void SetCardViewModelGraphicImage(CardViewModel cvm, Sprite sprite)
        {
            cvm.graphicImage.sprite = sprite;
            if (cvm.myPreviewCard != null)
            {
                this.SetCardViewModelGraphicImage(cvm.myPreviewCard, sprite);
            }
        }

        /// <summary>
        /// Refills from the discard pile only when the draw pile is empty, and does so before
        /// validity is checked. If both piles were empty, or the hand already holds 8 cards,
        /// nothing moves and null is returned. The data move happens now, but the card's view model
        /// is only built when the queued DrawCardFromDeckVisualEvent runs, so card.cardVM stays
        /// null until then.
        /// </summary>
        private Card DrawACardFromDrawPile(int drawPileIndex = 0)
        {
            Debug.Log("CardController.DrawACardFromDrawPile() called...");

            Card cardDrawn = null;
            var player = PlayerController.Instance.CurrentPlayer;
            if(IsDrawPileEmpty(player))
            {
                MoveAllCardsFromDiscardPileToDrawPile(player);
            }

            if (IsCardDrawValid() == true)
            {
                cardDrawn = player.drawPile[drawPileIndex];
                this.RemoveCardFromDrawPile(player, cardDrawn);
                this.AddCardToHand(player, cardDrawn);
                VisualEventManager.Instance.CreateVisualEvent(() => DrawCardFromDeckVisualEvent(cardDrawn, player), QueuePosition.Back, 0f, 0.2f);
            }
            
            return cardDrawn;
        }

        /// <summary>
        /// The draw count is 5 plus the damageAmount of every DrawCards buff on the player; for
        /// example, buffs of 1 and 2 give 8 draws. The buffs are only read here, not consumed. Each
        /// draw still stops at the 8-card hand limit, so draws past it return null and do nothing.
        /// </summary>
        private void DrawCardsOnTurnStart()
        {
            int baseCards = 5;
            foreach (CardEffect effect in PlayerController.Instance.CurrentPlayer.buffs)
            {
                if (effect.effectType == CardEffectType.DrawCards)
                {
                    baseCards += effect.damageAmount;
                    Debug.Log("Addition to cards - " + baseCards);
                }
            }
            Debug.Log("CardController.DrawCardsOnTurnStart() called...");
            for (int i = 0; i < baseCards; i++)
            {
                this.DrawACardFromDrawPile();
            }
        }

        private void DiscardHandOnTurnEnd()
        {
            Debug.Log("CardController.DiscardHandOnActivationEnd() called");
            // ToArray takes a snapshot because DiscardCardFromHand removes from the same hand
            // list; removing from the live collection inside foreach would break the enumeration.
            foreach (Card card in PlayerController.Instance.CurrentPlayer.hand.ToArray())
            {
                this.DiscardCardFromHand(card);
            }
        }

        /// <summary>
        /// Moves the card from hand to discard at once. The view model is captured first; a card
        /// whose view model has not been built yet (its draw event still queued) gets no discard
        /// animation.
        /// </summary>
        private void DiscardCardFromHand(Card card)
        {
            Debug.Log("CardController.DiscardCardFromHand() called...");

            var cvm = card.cardVM;
            var player = PlayerController.Instance.CurrentPlayer;
            this.RemoveCardFromHand(player, card);
            this.AddCardToDiscardPile(player, card);

            if (cvm)
            {
                VisualEventManager.Instance.CreateVisualEvent(() => 
                DiscardCardFromHandVisualEvent(cvm), QueuePosition.Back, 0f, 0.1f);
            }
            
        }

        /// <summary>
        /// Destroying movementParent's object removes the whole spawned card, including the
        /// CardViewModel beneath it.
        /// </summary>
        private void DestroyCardViewModel(CardViewModel cvm)
        {
            Debug.Log("CardController.DestroyCardViewModel() called...");
            GameObject.Destroy(cvm.movementParent.gameObject);
        }

        /// <summary>
        /// Both checks are needed: an empty pile has nothing at index 0 to take, and the hand is
        /// capped at 8.
        /// </summary>
        private bool IsCardDrawValid()
        {
            var player = PlayerController.Instance.CurrentPlayer;
            if (IsDrawPileEmpty(player) == true ||
                IsHandFull(player) == true)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Playability depends only on mana. The modified cost from GetCardManaCost is compared
        /// with player.currentMana, so a cost of 2 against 2 mana passes.
        /// </summary>
        public bool IsCardPlayable(Card card, Player.Player player)
        {
            Debug.Log("CardController.IsCardPlayable() called, checking if '" + card.cardName + "' is playable");
            var isCardPlayable = false;

            if (this.HasEnoughManaToPlayCard(card, player))
            {
                isCardPlayable = true;
            }

            if(isCardPlayable == true)
            {
                Debug.Log("CardController.IsCardPlayable() detected that '" + card.cardName + "' is playable, returning true...");
            }
            else
            {
                Debug.Log("CardController.IsCardPlayable() detected that '" + card.cardName + "' is NOT playable, returning false...");
            }

            return isCardPlayable;
        }

        private bool HasEnoughManaToPlayCard(Card card, Player.Player player)
        {
            Debug.Log("CardController.HasEnoughEnergyToPlayCard(), checking '" + card.cardName + "'");
            return GetCardManaCost(card) <= player.currentMana;
        }

        private bool IsDrawPileEmpty(Player.Player player)
        {
            return player.drawPile.Count == 0;
        }

        private bool IsHandFull(Player.Player player)
        {
            // Eight is the hand limit; using >= keeps the check true even if some other path
            // pushed the hand beyond it.
            return player.hand.Count >= 8;
        }

        /// <summary>
        /// Mana is deducted at the cost as it stands before any of this card's own effects resolve,
        /// so an AlterCardCost effect on the card itself only changes later cards. The card moves
        /// to discard only if it is in the hand; a card played from anywhere else just costs mana.
        /// The sound is queued at the back of the visual queue, but the fly-out animation starts
        /// immediately.
        /// </summary>
        private void OnCardPlayedStart(Card card)
        {
            Debug.Log("OnCardPlayedStart()");
            var player = PlayerController.Instance.CurrentPlayer;
            PlayerController.Instance.ModifyMana(player, -GetCardManaCost(card));

            var cardVM = card.cardVM;

            if (player.hand.Contains(card))
            {
                this.RemoveCardFromHand(player, card);
                this.AddCardToDiscardPile(player, card);
            }

            if (cardVM != null)
            {
                Debug.Log("Card vm is not null");
                if (card.onPlayedSFX != null)
                {
                    VisualEventManager.Instance.CreateVisualEvent(() => AudioManager.Instance.PlaySoundPooled(card.onPlayedSFX), QueuePosition.Back);
                }
                PlayACardFromHandVisualEvent(cardVM, PlayerController.Instance.PlayerView);
            }


        }

        private void OnCardPlayedFinish(Card card)
        {

        }

        /// <summary>
        /// Order matters here. cardVM is captured before OnCardPlayedStart, which reads card.cardVM
        /// to start the animation, and the link is broken only afterwards. Effects then resolve in
        /// list order, so a GainBlock listed before DealDamage applies first. The 0.5 second delay
        /// at the end spaces this play from later queued visuals.
        /// </summary>
        public void PlayCardFromHand(Card card)
        {
            Debug.Log("CardController.PlayCardFromHand() called, playing: " + card.cardName);

            var cardVM = card.cardVM;
            this.OnCardPlayedStart(card);
            this.DisconnectCardAndCardViewModel(card, cardVM);
            
            foreach (CardEffect effect in card.cardEffects)
            {
                this.TriggerEffectFromCard(card, effect);
            }

            VisualEventManager.Instance.InsertTimeDelayInQueue(0.5f , QueuePosition.Back);
            OnCardPlayedFinish(card);
        }

        /// <summary>
        /// Dispatches on effectType, with damageAmount as the general magnitude (damage, block,
        /// heal or buff strength). An effect type that matches no branch does nothing. Most
        /// non-damage types just play the effect's vfx and store the effect as a player buff or
        /// enemy debuff for other methods to read.
        /// </summary>
        private void TriggerEffectFromCard(Card card , CardEffect cardEffect)
        {
            var enemey = EnemyController.Instance.CurrentEnemy;

            // DealDamage uses up at most one AttackScaling modifier. With a matching buff it deals
            // double damage, removes the buff and hands it to AddDebuff. Otherwise, with a
            // matching debuff, it deals half damage using integer division and drops the debuff.
            // Otherwise it deals plain damage. With damageAmount 7 and one AttackScaling buff,
            // successive DealDamage effects hit for 14, then 3, then 7.
            if (cardEffect.effectType == CardEffectType.DealDamage)
            {
                bool noDoubleDamage = false;

                foreach(CardEffect effect in PlayerController.Instance.CurrentPlayer.buffs)
                {
                    if(effect.effectType == CardEffectType.AttackScaling)
                    {
                        EnemyController.Instance.ModifyHealth(enemey, -(cardEffect.damageAmount * 2));
                        PlayerController.Instance.CurrentPlayer.buffs.Remove(effect);

                        PlayerController.Instance.AddDebuff(PlayerController.Instance.CurrentPlayer, effect);

                        if(cardEffect.vfx != null)
                        {
                            cardEffect.vfx.Play();
                        }

                        noDoubleDamage = true;
                        // The break right after Remove keeps the foreach from going on over a list
                        // it has just changed.
                        break;
                    }
                }

                foreach(CardEffect effect in PlayerController.Instance.CurrentPlayer.debuffs)
                {
                    if(effect.effectType == CardEffectType.AttackScaling && noDoubleDamage == false)
                    {
                        if(cardEffect.vfx != null)
                            {
                                    cardEffect.vfx.Play();
                            }
                        EnemyController.Instance.ModifyHealth(enemey, -(cardEffect.damageAmount / 2));
                        PlayerController.Instance.CurrentPlayer.debuffs.Remove(effect);
                        noDoubleDamage = true;
                        break;
                    }
                }

                if (noDoubleDamage == false)
                {
                    EnemyController.Instance.ModifyHealth(enemey, -cardEffect.damageAmount);
                    
                    if (cardEffect.vfx != null)
                    {

                            cardEffect.vfx.Play();
                    }
                }

            }
            else if(cardEffect.effectType == CardEffectType.GainBlock)
            {
                if (cardEffect.vfx != null)
                {

                    cardEffect.vfx.Play();
                }
                PlayerController.Instance.ModifyShield(PlayerController.Instance.CurrentPlayer, cardEffect.damageAmount);
            }
            else if (cardEffect.effectType == CardEffectType.DamageOverTime)
            {
                if (cardEffect.vfx != null)
                {

                    cardEffect.vfx.Play();
                }

                // DamageOverTime deals nothing here; the effect is only handed to the enemy as a
                // debuff.
                EnemyController.Instance.AddDebuf(enemey , cardEffect);
            }
            else if(cardEffect.effectType == CardEffectType.Heal)
            {
                if (cardEffect.vfx != null)
                {

                    cardEffect.vfx.Play();
                }

                PlayerController.Instance.ModifyHealth(PlayerController.Instance.CurrentPlayer, cardEffect.damageAmount);
            }
            else if (cardEffect.effectType == CardEffectType.GainMana)
            {
                if (cardEffect.vfx != null)
                {

                    cardEffect.vfx.Play();
                }
                // GainMana and the later buff types only store the effect. DrawCards is read by
                // DrawCardsOnTurnStart, AlterCardCost by GetCardManaCost and AttackScaling by the
                // DealDamage branch above.
                PlayerController.Instance.AddBuff(PlayerController.Instance.CurrentPlayer, cardEffect);
            }
            else if (cardEffect.effectType == CardEffectType.DrawCards)
            {
                if (cardEffect.vfx != null)
                {

                    cardEffect.vfx.Play();
                }

                PlayerController.Instance.AddBuff(PlayerController.Instance.CurrentPlayer, cardEffect);
            }
            else if (cardEffect.effectType == CardEffectType.ApplyPassiveToEnemy)
            {
                if (cardEffect.vfx != null)
                {

                    cardEffect.vfx.Play();
                }
                EnemyController.Instance.AddDebuf(enemey, cardEffect);
            }
            else if (cardEffect.effectType == CardEffectType.ApplyPassiveToSelf)
            {
                if (cardEffect.vfx != null)
                {

                    cardEffect.vfx.Play();
                }

                PlayerController.Instance.AddBuff(PlayerController.Instance.CurrentPlayer, cardEffect);
            }
            else if(cardEffect.effectType == CardEffectType.AttackScaling)
            {
                if (cardEffect.vfx != null)
                {

                    cardEffect.vfx.Play();
                }

                PlayerController.Instance.AddBuff(PlayerController.Instance.CurrentPlayer, cardEffect);
            }
            else if(cardEffect.effectType == CardEffectType.AlterCardCost)
            {
                if (cardEffect.vfx != null)
                {

                    cardEffect.vfx.Play();
                }

                PlayerController.Instance.AddBuff(PlayerController.Instance.CurrentPlayer, cardEffect);
            }
            else if (cardEffect.effectType == CardEffectType.TheMoon)
            {
                if (cardEffect.vfx != null)
                {

                    cardEffect.vfx.Play();
                }

                PlayerController.Instance.AddBuff(PlayerController.Instance.CurrentPlayer, cardEffect);
            }
            else if (cardEffect.effectType == CardEffectType.Temperance)
            {
                if (cardEffect.vfx != null)
                {

                    cardEffect.vfx.Play();
                }

                // Temperance is the only type given to both sides: the same effect object goes to
                // the player's debuffs and to the enemy.
                PlayerController.Instance.AddDebuff(PlayerController.Instance.CurrentPlayer, cardEffect);
                EnemyController.Instance.AddDebuf(enemey, cardEffect);
            }
        }

        /// <summary>
        /// ToArray takes a snapshot because each step removes from the discard pile. Every move
        /// queues two count-label updates, and the pile is shuffled once after all the cards are
        /// in.
        /// </summary>
        private void MoveAllCardsFromDiscardPileToDrawPile(Player.Player player)
        {
            Debug.Log("CardController.MoveAllCardsFromDiscardPileToDrawPile() called");
            foreach (Card card in player.discardPile.ToArray())
            {
                this.RemoveCardFromDiscardPile(player, card);
                this.AddCardToDrawPile(player, card);
            }
            player.drawPile.Shuffle();
        }

        private void AddCardToDrawPile(Player.Player player, Card card)
        {
            player.drawPile.Add(card);
            // The count string is built now and captured by the lambda, so the queued label shows
            // the pile size at this moment, not whatever it is when the event runs. This keeps the
            // label stepping along with the other queued visuals.
            var drawPileCount = player.drawPile.Count.ToString();
            VisualEventManager.Instance.CreateVisualEvent(() =>
            UpdateDrawPileCountText(PlayerController.Instance.PlayerView, drawPileCount));
        }

        private void RemoveCardFromDrawPile(Player.Player player, Card card)
        {
            player.drawPile.Remove(card);
            var drawPileCount = player.drawPile.Count.ToString();
            VisualEventManager.Instance.CreateVisualEvent(() =>
            UpdateDrawPileCountText(PlayerController.Instance.PlayerView, drawPileCount));
        }

        private void AddCardToDiscardPile(Player.Player player, Card card)
        {
            player.discardPile.Add(card);
            var discardPileCount = player.discardPile.Count.ToString();
            VisualEventManager.Instance.CreateVisualEvent(() =>
            UpdateDiscardPileCountText(PlayerController.Instance.PlayerView, discardPileCount));
        }

        private void RemoveCardFromDiscardPile(Player.Player player, Card card)
        {
            player.discardPile.Remove(card);
            var discardPileCount = player.discardPile.Count.ToString();
            VisualEventManager.Instance.CreateVisualEvent(() =>
            UpdateDiscardPileCountText(PlayerController.Instance.PlayerView, discardPileCount));
        }

        private void AddCardToHand(Player.Player player, Card card)
        {
            // Hand changes queue no label update; the draw, discard and play events drive what the
            // hand shows.
            player.hand.Add(card);
        }

        private void RemoveCardFromHand(Player.Player player, Card card)
        {
            player.hand.Remove(card);
        }

        /// <summary>
        /// Starts from the card's base cost, subtracts the damageAmount of every AlterCardCost
        /// buff, adds that of every AlterCardCost debuff, then raises the result to at least 1.
        /// Base 3 with buffs of 2 and 1 and a debuff of 1 gives 3-2-1+1 = 1; base 1 with a buff of
        /// 2 gives -1, which becomes 1. It always reads the current player's modifiers.
        /// </summary>
        public int GetCardManaCost(Card card, bool includeSourceReduction = true)
        {
            Debug.Log("CardController.GetCardEnergyCost() called for card: " + card.cardName);
            int totalCost = card.cardManaCost;

            foreach(CardEffect effect in PlayerController.Instance.CurrentPlayer.buffs)
            {
                if(effect.effectType == CardEffectType.AlterCardCost)
                {
                    totalCost -= effect.damageAmount;
                }
            }

            foreach(CardEffect effect in PlayerController.Instance.CurrentPlayer.debuffs)
            {
                if(effect.effectType == CardEffectType.AlterCardCost)
                {
                    totalCost += effect.damageAmount;
                }
            }

            if(totalCost < 1)
            {
                totalCost = 1;
            }

            return totalCost;
        }

        /// <summary>
        /// Runs from the visual queue. The card spawns at the deck transform, is added to the hand
        /// visual in slot 0 and starts at scale 0.1. It then grows to 70 while sliding in local
        /// space to the first hand slot, and the hand sorting order is applied only once the move
        /// finishes.
        /// </summary>
        private void DrawCardFromDeckVisualEvent(Card card, Player.Player player)
        {
            Debug.Log("CardController.DrawCardFromDeckVisualEvent() called...");
            var view = PlayerController.Instance.PlayerView;
            var cardVM = this.BuildCardViewModelForCard(card, view.handVisual.DeckTransform.position);
            view.handVisual.AddCard(cardVM.movementParent.gameObject);
            var clt = cardVM.locationTracker;
            clt.BringToFront();
            clt.Slot = 0;
            clt.VisualState = VisualStates.Transition;
            Vector3 defaultScale = new Vector3(70, 70, cardVM.movementParent.transform.localScale.z);
            cardVM.movementParent.transform.localScale = new Vector3(0.1f, 0.1f, cardVM.movementParent.transform.localScale.z);
            ScaleCardViewModel(cardVM, defaultScale.x, cardTransistionSpeed);

            MoveTransformToLocation(cardVM.movementParent, view.handVisual.slots.Children[0].transform.localPosition, cardTransistionSpeed, true, () =>
            {
                clt.SetHandSortingOrder();
            });
        }

        private void DiscardCardFromHandVisualEvent(CardViewModel cvm)
        {
            StartCoroutine(DiscardCardFromHandVisualEventCoroutine(cvm));
        }

        /// <summary>
        /// Shrinks the card to 0.1 and spins it to 180 degrees on z over 0.5 s, nudging it up and
        /// left for 0.25 s. After the wait it flies in world space to the discard pile, and the
        /// whole card object is destroyed when it arrives.
        /// </summary>
        private IEnumerator DiscardCardFromHandVisualEventCoroutine(CardViewModel cvm)
        {
            var view = PlayerController.Instance.PlayerView;
            view.handVisual.RemoveCard(cvm.movementParent.gameObject);
            ScaleCardViewModel(cvm, 0.1f, 0.5f);
            RotateCardVisualEvent(cvm, 180, 0.5f);
            MoveTransformToQuickLerpPosition(cvm.movementParent, 0.25f);
            yield return new WaitForSeconds(0.25f);
            MoveTransformToLocation(cvm.movementParent, view.handVisual.DiscardPileTransform.position, 0.5f, false, () =>
            {
                DestroyCardViewModel(cvm);
            });
        }

        private void PlayACardFromHandVisualEvent(CardViewModel cvm, PlayerView view)
        {
            Debug.Log("CardController.PlayACardFromHandVisualEvent() called...");
            StartCoroutine(PlayACardFromHandVisualEventCoroutine(cvm, view));
        }

        /// <summary>
        /// Same sequence as the discard animation, but it first marks the tracker as transitioning
        /// and unparents the card. Unparenting keeps the card's world position by Unity's default,
        /// so the world-space move afterwards is independent of the hand's layout.
        /// </summary>
        private IEnumerator PlayACardFromHandVisualEventCoroutine(CardViewModel cvm, PlayerView view)
        {
            cvm.locationTracker.VisualState = VisualStates.Transition;
            view.handVisual.RemoveCard(cvm.movementParent.gameObject);
            cvm.movementParent.SetParent(null);
            ScaleCardViewModel(cvm, 0.1f, 0.5f);
            RotateCardVisualEvent(cvm, 180, 0.5f);
            MoveTransformToQuickLerpPosition(cvm.movementParent, 0.25f);
            yield return new WaitForSeconds(0.25f);
            MoveTransformToLocation(cvm.movementParent, view.handVisual.DiscardPileTransform.position, 0.5f, false, () =>
            {

                DestroyCardViewModel(cvm);
            });
        }

        /// <summary>
        /// Wraps the single tween in a Sequence so the callback can be attached through OnComplete.
        /// speed is a duration in seconds, and localMove chooses between a parent-relative target
        /// and a world-space target.
        /// </summary>
        private void MoveTransformToLocation(Transform t, Vector3 location, float speed, bool localMove = false, System.Action onCompleteCallBack = null)
        {
            Sequence mainSequence = DOTween.Sequence();
            if (localMove == true)
            {
                mainSequence.Append(t.DOLocalMove(location, speed));
            }
            else
            {
                mainSequence.Append(t.DOMove(location, speed));
            }

            mainSequence.OnComplete(() =>
            {

                if (onCompleteCallBack != null)
                {
                    onCompleteCallBack();
                }
            });
        }

        private void RotateCardVisualEvent(CardViewModel cvm, float endDegrees, float rotationSpeed)
        {
            Vector3 rotationAmount = new Vector3(0, 0, endDegrees);
            cvm.movementParent.DORotate(rotationAmount, rotationSpeed);
        }

        private void MoveTransformToQuickLerpPosition(Transform t, float speed)
        {
            // The target is one unit left and one unit up from the current world position; for
            // example, (2, 0, 5) becomes (1, 1, 5).
            var lerpPosition = new Vector3(t.position.x - 1f, t.position.y + 1f, t.position.z);
            t.DOMove(lerpPosition, speed);
        }

        private void ScaleCardViewModel(CardViewModel cvm, float endScale, float scaleSpeed)
        {
            // DOScale with a single float sets all three axes, including z, to the same value.
            cvm.movementParent.DOScale(endScale, scaleSpeed)
                    .SetEase(Ease.OutQuint);
        }

        private void UpdateDiscardPileCountText(PlayerView view, string newValue)
        {
            // Unity's bool check skips the write when the view is missing or destroyed.
            if (view)
            {
                view.discardPileText.text = newValue;
            }
        }

        private void UpdateDrawPileCountText(PlayerView view, string newValue)
        {
            if (view)
            {
                view.drawPileText.text = newValue;
            }
        }
    }
}
