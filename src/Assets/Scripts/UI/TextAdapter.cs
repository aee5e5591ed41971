using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// A text on screen: its string and colour.
    /// </summary>
    public class TextAdapter : MonoBehaviour
    {
        public string text;
        public Color color = Color.white;
    }
}
