// Stand-in for TextMeshPro (TMPro), not the library itself: a text component holds the text it shows.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Component
    {
        /// <summary>
        /// Setting text here only stores the string; TextMeshPro's property also marks the text for
        /// redrawing.
        /// </summary>
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
