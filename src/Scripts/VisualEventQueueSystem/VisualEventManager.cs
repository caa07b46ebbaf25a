/*
 * Plays queued visual actions one by one from Update. When none is playing and the queue has
 * entries, a coroutine takes the front entry, waits its start delay, calls its action if it has
 * one, waits its end delay and only then lets the next start. A time delay is an event with no
 * action. IsQueueEmpty turns true only after the last event's end delay has passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TarotCardGame.Utilities;

namespace TarotCardGame.VisualEventQueueSystem {
	/// <summary>
	/// Plays the game's visual events one at a time, in order, each with its start and end delay
	/// </summary>
	public class VisualEventManager : Singleton<VisualEventManager> {
	#region Fields

		private readonly List<(Action eventFunction, float startDelay, float endDelay)> eventQueue = new();
		private bool isPlayingEvent;

	#endregion

		public bool IsQueueEmpty => eventQueue.Count == 0 && !isPlayingEvent;

		public void CreateVisualEvent(Action eventFunction, QueuePosition position = QueuePosition.Back, float startDelay = 0f, float endDelay = 0f) {
			eventQueue.Insert(position == QueuePosition.Front ? 0 : eventQueue.Count, (eventFunction, startDelay, endDelay));
		}

		public void InsertTimeDelayInQueue(float delayDuration, QueuePosition position = QueuePosition.Back) {
			CreateVisualEvent(null, position, 0f, delayDuration);
		}

		private void Update() {
			if (!isPlayingEvent && eventQueue.Count > 0) {
				StartCoroutine(PlayNextEvent());
			}
		}

		private IEnumerator PlayNextEvent() {
			isPlayingEvent = true;
			var visualEvent = eventQueue[0];
			// Taken off before the waits, so an event inserted at the front meanwhile runs right
			// after this one.
			eventQueue.RemoveAt(0);

			yield return new WaitForSeconds(visualEvent.startDelay);
			visualEvent.eventFunction?.Invoke();
			yield return new WaitForSeconds(visualEvent.endDelay);

			isPlayingEvent = false;
		}
	}
}
