using UnityEngine;

namespace TarotCardGame.Utilities {
	public static class ObjectCloner {
		/// <summary>
		/// Returns a deep copy of the object, made through JsonUtility
		/// </summary>
		public static T CloneJSON<T>(T source) {
			return JsonUtility.FromJson<T>(JsonUtility.ToJson(source));
		}
	}
}
