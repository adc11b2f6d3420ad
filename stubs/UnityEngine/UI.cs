// Stand-in for Unity's UI package (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and
// its standard image effects (DepthOfField, BlurOptimized): components that keep the values the
// scripts set and call their listeners; a control whose value changes, from code or from the player,
// raises its change event. Nothing is drawn. Written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A call wired in the scene: a public method without parameters on a behaviour. It is
    /// copied with its object by Instantiate, its target pointing at the copy.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();

        /// <summary>Host helper: wires the event to a method as the scene does.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        protected void InvokePersistent()
        {
            foreach (PersistentCall c in persistentCalls.ToArray())
                if (c.target != null)
                    ((Action)Delegate.CreateDelegate(typeof(Action), c.target, c.methodName))();
        }
    }

    public class UnityEvent<T> : UnityEventBase
    {
        [NonSerialized] readonly List<Action<T>> mListeners = new List<Action<T>>();
        public void AddListener(Action<T> a) { mListeners.Add(a); }
        /// <summary>As in the engine, the calls wired in the scene stay.</summary>
        public void RemoveAllListeners() { mListeners.Clear(); }
        public void Invoke(T value)
        {
            InvokePersistent();
            foreach (Action<T> a in mListeners.ToArray()) a(value);
        }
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
        [Serializable] public class ToggleEvent : UnityEngine.Events.UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool mIsOn;
        public bool isOn
        {
            get { return mIsOn; }
            set
            {
                if (value == mIsOn) return;
                mIsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEngine.Events.UnityEvent<float> { }

        public float minValue = 0f;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();
        float mValue;
        public float value
        {
            get { return mValue; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == mValue) return;
                mValue = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEngine.Events.UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        string mText = "";
        public string text
        {
            get { return mText; }
            set
            {
                if (value == mText) return;
                mText = value;
                onValueChanged.Invoke(value);
            }
        }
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
