using System.Collections.Generic;

namespace TarotCardGame.Utilities {
	public static class ListExtensions {
		/// <summary>
		/// Puts the list in a random order
		/// </summary>
		public static void Shuffle<T>(this List<T> list) {
			for (var i = list.Count - 1; i > 0; i--) {
				var j = RandomGenerator.NumberBetween(0, i);
				(list[i], list[j]) = (list[j], list[i]);
			}
		}
	}
}
