// Stand-in for Unity's UI package (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and
// its standard image effects (DepthOfField, BlurOptimized): components that keep the values the
// scripts set and call their listeners; nothing is drawn. Written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent<T>
    {
        [NonSerialized] readonly List<Action<T>> mListeners = new List<Action<T>>();
        public void AddListener(Action<T> a) { mListeners.Add(a); }
        public void RemoveAllListeners() { mListeners.Clear(); }
        public void Invoke(T value) { foreach (Action<T> a in mListeners.ToArray()) a(value); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 delta;
        public Vector2 scrollDelta;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic { }

    public struct ColorBlock
    {
        public Color normalColor;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public ColorBlock colors;
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class Slider : Selectable
    {
        public float minValue = 0f;
        public float maxValue = 1f;
        float mValue;
        public float value { get { return mValue; } set { mValue = Mathf.Clamp(value, minValue, maxValue); } }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEngine.Events.UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        [NonSerialized] public DropdownEvent onValueChanged = new DropdownEvent();
        int mValue;
        public int value
        {
            get { return mValue; }
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == mValue) return;
                mValue = v;
                onValueChanged.Invoke(v);
            }
        }
        public void ClearOptions() { options.Clear(); mValue = 0; }
        public void AddOptions(List<string> list) { foreach (string s in list) options.Add(new OptionData(s)); }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class DepthOfField : UnityEngine.Behaviour
    {
        public UnityEngine.Transform focalTransform;
    }

    public class BlurOptimized : UnityEngine.Behaviour { }
}

// Namespaces that the scripts only name in a using directive.
namespace UnityEngine.Experimental.Director { internal static class Placeholder { } }
namespace UnityStandardAssets.Utility { internal static class Placeholder { } }
