// Stand-in for Unity's UI package (UnityEngine.UI): widgets that keep their values, nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);

        /// <summary>
        /// This is empty here, so the size stays as it is; Unity's Image sets its RectTransform to
        /// the sprite's pixel size.
        /// </summary>
        public void SetNativeSize()
        {
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public float value;
    }

    /// <summary>Toggles under one parent form a group: turning one on turns the others off.</summary>
    public class Toggle : Selectable
    {
        bool on;

        public bool isOn
        {
            get { return on; }
            set
            {
                on = value;
                if (value && transform.parent != null)
                {
                    // Unity links toggles only through an assigned ToggleGroup; here the first
                    // toggle under each sibling is cleared.
                    foreach (var other in transform.parent.children.Select(c => c.gameObject.GetComponentsInChildrenAll().OfType<Toggle>().FirstOrDefault()).Where(t => t != null && t != this))
                    {
                        other.on = false;
                    }
                }
            }
        }
    }

    /// <summary>A group's toggles are those of the view that holds it.</summary>
    public class ToggleGroup : Behaviour
    {
        public IEnumerable<Toggle> ActiveToggles()
        {
            var view = transform.parent != null ? transform.parent : transform;
            return view.gameObject.GetComponentsInChildrenAll().OfType<Toggle>().Where(t => t.isOn).ToList();
        }
    }

    public class ScrollRect : Behaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public float horizontalNormalizedPosition;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
    }

    public class Shadow : Behaviour
    {
        public Color effectColor;
    }

    public class Outline : Shadow
    {
    }
}
