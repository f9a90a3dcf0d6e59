// Stand-in for UnityEngine.UI and UnityEngine.EventSystems: Text, Image, Button with its click
// event, and EventTrigger for pointer enter and exit. Nothing is drawn; the start clicks and points.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Unity's Selectable.image is a settable field; here it is read-only and looked up on the
        /// same object.
        /// </summary>
        public Image image => GetComponent<Image>();
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only two pointer types exist here; Unity's EventTriggerType has many more.
    /// </summary>
    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit
    }

    public class BaseEventData
    {
    }

    public class EventTrigger : Behaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnPointerEnter(BaseEventData eventData) => Raise(EventTriggerType.PointerEnter, eventData);

        public void OnPointerExit(BaseEventData eventData) => Raise(EventTriggerType.PointerExit, eventData);

        private void Raise(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers)
            {
                if (entry.eventID == id)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }
    }
}
