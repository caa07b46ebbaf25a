/*
 * Builds the card battle's objects, sets their private serialized fields by reflection and loads
 * the deck and enemy from JSON; nothing runs Start or Update until a frame is stepped. Settle
 * steps fixed frames until the visual event queue and all tweens are idle. Run turns a typed
 * command into one pointer event and then settles. Screen reads the text components back into a
 * report. Parentless objects are kept so Unload can destroy them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TarotCardGame.Audio;
using TarotCardGame.Cards;
using TarotCardGame.Core;
using TarotCardGame.EnemyLogic;
using TarotCardGame.Player;
using TarotCardGame.UI;
using TarotCardGame.VisualEventQueueSystem;

namespace GameHost {
	/// <summary>
	/// The host's part, as the engine does it: builds the scene's objects with their serialized fields set as the
	/// scene file sets them, loads the deck and the enemy from Data/, makes blank placeholders for the art,
	/// steps frames, sends the player's pointer events and reads the screen.
	/// </summary>
	public sealed class Scene {
		/// <summary>
		/// A sixtieth of a second per frame; Settle's cap of 100000 frames is about 1667 seconds of
		/// game time.
		/// </summary>
		public const float FrameTime = 1f / 60f;

		private readonly List<GameObject> roots = new();
		private readonly TextMeshProUGUI buttonText;
		private readonly Image buttonImage;

		public readonly PlayerView PlayerView;
		public readonly EnemyView EnemyView;
		public readonly EndTurnButton EndTurnButton;
		public readonly UIController UI;

		/// <summary>
		/// Fields are set after each Add, so they are in place for Start but not for Awake, which
		/// AddComponent runs immediately; GameController comes last, after every other object is
		/// wired.
		/// </summary>
		public Scene() {
			var dataFolder = Path.Combine(AppContext.BaseDirectory, "Data");
			var vfx = Add<ParticleSystem>("Card VFX", null);
			var clip = new AudioClip { name = "card-played", length = 0.5f };
			// deck.json must be an array; each element overwrites a fresh CardData's serialized
			// fields by name, and a field the element lacks keeps its default.
			var deck = JsonDocument.Parse(File.ReadAllText(Path.Combine(dataFolder, "deck.json"))).RootElement.EnumerateArray().Select(json => {
				var data = ScriptableObject.CreateInstance<CardData>();
				JsonUtility.FromJsonOverwrite(json.GetRawText(), data);
				data.name = data.cardName;
				// Art, material, sound clip and vfx are object references, so they are attached
				// here rather than read from the file.
				data.cardSprite = new Sprite { name = data.cardName + " art" };
				data.cardMaterial = new Material { name = "card face" };
				// onPlayedSFX has no initializer, so an entry without an onPlayedSFX object leaves
				// it null and this line throws.
				data.onPlayedSFX.audioClip = clip;
				data.cardEffects.ForEach(effect => effect.vfx = vfx);
				return data;
			}).ToArray();
			var enemyData = ScriptableObject.CreateInstance<EnemyData>();
			JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(dataFolder, "enemy.json")), enemyData);

			Add<VisualEventManager>("VisualEventManager", null);
			Add<AudioManager>("AudioManager", null);

			UI = Add<UIController>("UIController", null);
			EndTurnButton = Add<EndTurnButton>("EndTurnButton", null);
			buttonImage = EndTurnButton.gameObject.AddComponent<Image>();
			buttonText = Text("Text", EndTurnButton.transform, "End Turn");
			var normalColour = new Color(0.8f, 0.8f, 0.8f);
			buttonImage.color = normalColour;
			Set(EndTurnButton, "buttonText", buttonText);
			Set(EndTurnButton, "backgroundImage", buttonImage);
			Set(EndTurnButton, "enemyTurnSprite", new Sprite { name = "enemy-turn" });
			Set(EndTurnButton, "playerTurnSprite", new Sprite { name = "player-turn" });
			Set(EndTurnButton, "normalColour", normalColour);
			Set(EndTurnButton, "highlightColour", new Color(1f, 0.85f, 0.3f));
			Set(UI, "endTurnButton", EndTurnButton);
			// The turn-change screen starts hidden, but its text object exists from the start, so
			// Screen can read its text while it is hidden.
			UI.turnChangeScreenParent = Object("TurnChangeScreen", null);
			UI.turnChangeScreenCg = UI.turnChangeScreenParent.AddComponent<CanvasGroup>();
			UI.turnChangeScreenText = Text("Text", UI.turnChangeScreenParent.transform, "");
			UI.turnChangeScreenParent.SetActive(false);

			var playerController = Add<PlayerController>("PlayerController", null);
			PlayerView = Add<PlayerView>("PlayerView", null);
			PlayerView.healthText = Text("Health", PlayerView.transform, "0");
			PlayerView.shieldText = Text("Shield", PlayerView.transform, "0");
			PlayerView.manaText = Text("Mana", PlayerView.transform, "0 / 0");
			PlayerView.drawPileText = Text("DrawPile", PlayerView.transform, "0");
			PlayerView.discardPileText = Text("DiscardPile", PlayerView.transform, "0");
			var hand = PlayerView.handVisual = Add<HandVisual>("Hand", PlayerView.transform);
			hand.transform.localPosition = new Vector3(0f, -300f, 0f);
			hand.DeckTransform = Object("Deck", PlayerView.transform).transform;
			hand.DeckTransform.localPosition = new Vector3(-700f, -300f, 0f);
			hand.DiscardPileTransform = Object("DiscardPile", PlayerView.transform).transform;
			hand.DiscardPileTransform.localPosition = new Vector3(700f, -300f, 0f);
			hand.slots = Add<HandSlots>("Slots", hand.transform);
			// Eight slots at x = -420 + 120·i, so slot 0 sits at -420 and slot 7 at 420;
			// HandVisual moves the card at hand position i to slot i, so a ninth card would index
			// past this array.
			hand.slots.Children = Enumerable.Range(0, 8).Select(i => {
				var slot = Object("Slot " + i, hand.slots.transform).transform;
				slot.localPosition = new Vector3(-420f + 120f * i, 0f, 0f);
				return slot;
			}).ToArray();
			Set(playerController, "playerView", PlayerView);

			var enemyController = Add<EnemyController>("EnemyController", null);
			EnemyView = Add<EnemyView>("EnemyView", null);
			EnemyView.healthText = Text("Health", EnemyView.transform, "0");
			EnemyView.shieldText = Text("Shield", EnemyView.transform, "0");
			var intent = EnemyView.intentView = Add<IntentView>("Intent", EnemyView.transform);
			intent.cg = intent.gameObject.AddComponent<CanvasGroup>();
			intent.intentText = Text("Text", intent.transform, "");
			intent.intentImage = Add<Image>("Icon", intent.transform);
			intent.attackSprite = new Sprite { name = "attack" };
			intent.defendSprite = new Sprite { name = "defend" };
			intent.buffSprite = new Sprite { name = "buff" };
			intent.debuffSprite = new Sprite { name = "debuff" };
			Set(enemyController, "enemyToFight", enemyData);
			Set(enemyController, "enemyView", EnemyView);

			var cardController = Add<CardController>("CardController", null);
			// The card template is a root GameObject whose child holds CardViewModel, the tracker
			// and its canvas; movementParent points at the root.
			var prefab = Object("PlayableCard", null);
			var card = Add<CardViewModel>("CardView", prefab.transform);
			card.movementParent = prefab.transform;
			card.locationTracker = card.gameObject.AddComponent<CardLocationTracker>();
			Set(card.locationTracker, "canvas", card.gameObject.AddComponent<Canvas>());
			Set(card, "cardFace", card.gameObject.AddComponent<Image>());
			card.nameText = Text("Name", card.transform, "");
			card.descriptionText = Text("Description", card.transform, "");
			card.manaText = Text("Mana", card.transform, "");
			card.graphicImage = Add<Image>("Graphic", card.transform);
			Set(cardController, "PlayableCardPrefab", prefab);
			Set(cardController, "cardTransistionSpeed", 0.3f);
			Set(cardController, "playerDeckData", deck);
			Set(cardController, "discardToDrawAnimPath", new[] { hand.DiscardPileTransform, hand.DeckTransform });
			Set(cardController, "table", Add<TablePlayArea>("Table", null));

			Add<GameController>("GameController", null);
		}

		/// <summary>
		/// The cards of the hand as the player sees them, by slot
		/// </summary>
		public List<CardViewModel> HandCards() {
			// Keeps only hand cards whose view is alive (the bool conversion is false for null or
			// destroyed) and orders them by tracker slot; HandVisual.AddCard gives a new card slot
			// 0, so on that path the newest card lists first.
			return PlayerController.Instance.CurrentPlayer.hand.Select(card => card.cardVM).Where(view => view)
				.OrderBy(view => view.locationTracker.Slot).ToList();
		}

		/// <summary>
		/// Steps frames until the queued visuals and their tweens have played
		/// </summary>
		public void Settle() {
			// Always steps at least one frame, even when already idle, and stops silently after
			// 100000 frames if something keeps playing.
			for (var frame = 0; frame < 100000; frame++) {
				Engine.Step(FrameTime);
				// Both are checked because an event can start tweens that keep moving after the
				// queue has emptied.
				if (VisualEventManager.Instance.IsQueueEmpty && DOTween.TotalPlayingTweens() == 0) {
					return;
				}
			}
		}

		/// <summary>
		/// Sends the pointer event a typed command stands for to the object the player would hit, then lets it play;
		/// false when the command is not one
		/// </summary>
		public bool Run(string command) {
			// Read before the command, so "play N" numbers the same list that the last Screen
			// printed.
			var hand = HandCards();
			// Words are split on spaces with empty ones dropped, so "play  2" matches; matching is
			// case-sensitive, and extra words fall to default.
			switch (command.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
				// With three cards, "play 3" clicks hand[2], while "play 0", "play 4" or "play x"
				// return false.
				case ["play", var number] when int.TryParse(number, out var n) && n >= 1 && n <= hand.Count:
					Send<IPointerClickHandler>(hand[n - 1].gameObject, (handler, data) => handler.OnPointerClick(data));
					break;
				case ["end"]:
					Send<IPointerClickHandler>(EndTurnButton.gameObject, (handler, data) => handler.OnPointerClick(data));
					break;
				case ["hover"]:
					Send<IPointerEnterHandler>(EndTurnButton.gameObject, (handler, data) => handler.OnPointerEnter(data));
					break;
				case ["leave"]:
					Send<IPointerExitHandler>(EndTurnButton.gameObject, (handler, data) => handler.OnPointerExit(data));
					break;
				default:
					return false;
			}
			Settle();
			return true;
		}

		public string Screen() {
			var intent = EnemyView.intentView;
			var screen = new StringBuilder();
			screen.AppendLine($"Player  health {PlayerView.healthText.text}  shield {PlayerView.shieldText.text}  mana {PlayerView.manaText.text}"
				+ $"  draw pile {PlayerView.drawPileText.text}  discard pile {PlayerView.discardPileText.text}");
			var hand = HandCards();
			for (var i = 0; i < hand.Count; i++) {
				screen.AppendLine($"  {i + 1}. {hand[i].nameText.text} ({hand[i].manaText.text} mana): {hand[i].descriptionText.text}");
			}
			// The intent text counts only if its own object is active; its parent's state is not
			// checked.
			var intentText = intent.intentText.gameObject.activeSelf ? intent.intentText.text + " " : "";
			screen.AppendLine($"Enemy   health {EnemyView.healthText.text}  shield {EnemyView.shieldText.text}  intent {intentText}[{intent.intentImage.sprite?.name}]");
			screen.AppendLine($"Button  \"{buttonText.text}\"  sprite {buttonImage.sprite?.name}  colour {buttonImage.color}");
			screen.AppendLine($"Notice  {UI.turnChangeScreenText.text}");
			return screen.ToString();
		}

		/// <summary>
		/// Destroys the scene's objects
		/// </summary>
		public void Unload() {
			roots.ForEach(UnityEngine.Object.Destroy);
		}

		/// <summary>
		/// Calls the first component on target that implements T, with a fresh empty event; if none
		/// does, the handler gets null and the call throws.
		/// </summary>
		private static void Send<T>(GameObject target, Action<T, PointerEventData> handler) {
			handler(target.GetComponent<T>(), new PointerEventData());
		}

		/// <summary>
		/// Finds an instance field of the runtime type by exact name, public or not, but not a base
		/// type's private field; a wrong name makes GetField return null and SetValue throw.
		/// </summary>
		private static void Set(object target, string field, object value) {
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}

		/// <summary>
		/// With worldPositionStays false, the new object keeps a zero local position under its
		/// parent; a null parent leaves it at the top and records it as a root.
		/// </summary>
		private GameObject Object(string name, Transform parent) {
			var gameObject = new GameObject(name);
			gameObject.transform.SetParent(parent, false);
			if (!parent) {
				roots.Add(gameObject);
			}
			return gameObject;
		}

		private T Add<T>(string name, Transform parent) where T : Component, new() {
			return Object(name, parent).AddComponent<T>();
		}

		private TextMeshProUGUI Text(string name, Transform parent, string text) {
			var component = Add<TextMeshProUGUI>(name, parent);
			component.text = text;
			return component;
		}
	}
}
