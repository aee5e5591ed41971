// Stand-in for Unity's UI package: Button and Image.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
        /// <summary>
        /// A plain field takes any value here, while Unity's property clamps it to [0, 1].
        /// </summary>
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        [NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> _listeners = new List<Action>();

            public void AddListener(Action call) => _listeners.Add(call);

            public void Invoke()
            {
                foreach (var listener in _listeners.ToArray()) listener();
            }
        }
    }
}
