using UnityEngine;

namespace TarotCardGame.Utilities {

	/// <summary>
	/// Provides an easy access point to a Singleton pattern for any Monobehaviour
	/// </summary>
	public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T> {
		/// <summary>
		/// The current instance of the singleton.
		/// You can reference this easily in order to access public methods.
		/// </summary>
		public static T Instance;
		
		//Serialzed Fields
		[Header("Singleton Properties")]
		[SerializeField]
		private bool dontDestroyOnLoad = false;

		// Virtual methods
		protected virtual void Awake() {
			// The first instance to wake wins. Any later copy destroys its whole GameObject, not
			// just this component.
			BuildSingleton();
		}

		// Protected methods
		protected void BuildSingleton() {
			// Uses Unity's object truthiness, so a destroyed instance counts as absent and a new
			// one can take its place.
			if(!Instance) {
				Instance = GetComponent<T>();

				if(dontDestroyOnLoad) {
					DontDestroyOnLoad(Instance);
				}
			}
			else {
				Destroy(gameObject);
			}
		}
	}
}
