// Stand-in for the game engine's events, UI and TextMeshPro components, written for this project
// from the scripts' calls: they hold their values and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy(Func<object, object> map);
        internal static T Rebind<T>(T call, Func<object, object> map) where T : Delegate =>
            call.Target is Object o && map(o) != (object)o ? (T)Delegate.CreateDelegate(typeof(T), map(o), call.Method) : call;
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
        internal override UnityEventBase Copy(Func<object, object> map)
        {
            var e = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (var c in calls) e.calls.Add(Rebind(c, map));
            return e;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
        internal override UnityEventBase Copy(Func<object, object> map)
        {
            var e = (UnityEvent<T0>)Activator.CreateInstance(GetType());
            foreach (var c in calls) e.calls.Add(Rebind(c, map));
            return e;
        }
    }
}

namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public class Canvas : Behaviour { }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;
        readonly bool readable;
        public Texture2D(int width, int height, Color[] pixels = null, bool readable = true)
        {
            this.width = width;
            this.height = height;
            this.pixels = pixels ?? new Color[width * height];
            this.readable = readable;
        }
        public Color32[] GetPixels32()
        {
            if (!readable) throw new UnityException("Texture '" + name + "' is not readable.");
            return Array.ConvertAll(pixels, c => new Color32((byte)(c.r * 255), (byte)(c.g * 255), (byte)(c.b * 255), (byte)(c.a * 255)));
        }
        /// <summary>
        /// Edge pixels are clamped whatever the wrap mode, unlike Unity, whose bilinear read
        /// follows the texture's wrap mode, which repeats by default.
        /// </summary>
        Color Pixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color Mix(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
            return Mix(Mix(Pixel(x0, y0), Pixel(x0 + 1, y0), fx), Mix(Pixel(x0, y0 + 1), Pixel(x0 + 1, y0 + 1), fx), fy);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot argument is dropped, unlike Unity, whose sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour { }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Selectable
    {
        float current;
        public float minValue = 0f, maxValue = 1f;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        bool on;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Dropdown : Selectable
    {
        public int value;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
    public class BaseInputModule : Behaviour { }
    public class StandaloneInputModule : BaseInputModule
    {
        public bool forceModuleActive;
    }

    public class PointerEventData
    {
        public enum InputButton { Left, Right }
        public InputButton button;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.Events;

    public class TMP_FontAsset : Object { }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text;
        public TMP_FontAsset font;
    }

    public class TMP_Dropdown : UnityEngine.UI.Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        int current;
        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        public int value
        {
            get => current;
            set
            {
                if (value == current || options.Count == 0) return;
                current = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(current);
            }
        }
        public void ClearOptions() { options.Clear(); current = 0; }
        public void AddOptions(List<string> texts) { foreach (var t in texts) options.Add(new OptionData(t)); }
        /// <summary>
        /// Does nothing in this stub, unlike TextMeshPro, where it updates the caption to the
        /// selected option.
        /// </summary>
        public void RefreshShownValue() { }
    }
}
