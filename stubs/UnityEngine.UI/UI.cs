// Stand-in for Unity's UI package: the components hold what the scripts set; nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        /// <summary>Sizes the rect to the sprite's pixels.</summary>
        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public string text = "";
        public bool shouldHideMobileInput;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        event Action listeners;
        /// <summary>
        /// Listeners are plain Action delegates and there is no RemoveListener, unlike Unity's
        /// UnityEvent, which takes UnityAction and can remove them.
        /// </summary>
        public void AddListener(Action a) => listeners += a;
        public void Invoke() => listeners?.Invoke();
    }
}
