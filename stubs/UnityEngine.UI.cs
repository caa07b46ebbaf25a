// Stand-in for Unity's UI (UnityEngine.UI), not the engine itself: only the members this project calls.
namespace UnityEngine.UI
{
    public sealed class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        /// <summary>
        /// An unset material stays null here; Unity's Image returns a default material instead.
        /// </summary>
        public Material material;
    }
}
