/*
 * Keeps a fixed pool of AudioSources on its own GameObject, created in Awake from the serialized
 * pool size. It plays each model's clip at its volume on the first idle source; when all are busy,
 * source 0 is cut off and reused.
 */
using System.Collections.Generic;

using UnityEngine;

using TarotCardGame.Utilities;

namespace TarotCardGame.Audio {
	public class AudioManager : Singleton<AudioManager> {
	#region Fields

		[Header("Pool Properties")]
		[SerializeField]
		private int audioSourcePoolSize = 8;

		private readonly List<AudioSource> audioSourcePool = new();

	#endregion

		protected override void Awake() {
			base.Awake();
			for (var i = 0; i < audioSourcePoolSize; i++) {
				audioSourcePool.Add(gameObject.AddComponent<AudioSource>());
			}
		}

		public void PlaySoundPooled(AudioModel model) {
			var source = audioSourcePool.Find(x => !x.isPlaying) ?? audioSourcePool[0];
			source.clip = model.audioClip;
			source.volume = model.volume;
			source.Play();
		}
	}
}
