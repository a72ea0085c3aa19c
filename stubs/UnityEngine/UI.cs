// Stand-in for the Unity engine's UI (not Unity itself): the fields the game's scripts set and a
// button's listeners; nothing is rendered.
using System;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class RawImage : MonoBehaviour
    {
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private Action listeners;

            public void AddListener(Action call) => listeners += call;

            /// <summary>What a tap on the button does.</summary>
            public void Invoke() => listeners?.Invoke();
        }
    }
}
