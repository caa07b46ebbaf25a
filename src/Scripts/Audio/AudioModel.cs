/*
 * A sound to play: its clip and a volume that defaults to full.
 */
using System;

using UnityEngine;

namespace TarotCardGame.Audio {
	[Serializable]
	public class AudioModel {
		public AudioClip audioClip;
		public float volume = 1f;
	}
}
