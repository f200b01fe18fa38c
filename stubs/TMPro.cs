// Small replacement for TextMeshPro's UI label (TMPro): the text and colour that the game sets.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text;
        public Color color = Color.white;
    }
}
