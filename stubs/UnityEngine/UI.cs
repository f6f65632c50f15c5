// Stand-in of Unity's UI (UnityEngine.UI), TextMesh Pro (TMPro) and the Input System
// (UnityEngine.InputSystem). Widgets only hold their state; nothing is drawn, and no event
// fires by itself: the host calls the scripts' handlers as the widgets' events would.
// Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    /// <summary>
    /// The button has no onClick event here, unlike Unity's Button, so the host calls the handlers
    /// itself.
    /// </summary>
    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class Scrollbar : Selectable
    {
        public float value;
    }

    public class Graphic : MonoBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }
}

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
    }

    public class TMP_InputField : Selectable
    {
        public string text = "";
        public Graphic placeholder;
        public bool isFocused;

        /// <summary>
        /// The body is empty, while TMP's Select makes the field the EventSystem's selected object.
        /// </summary>
        public void Select() { }
        public void ActivateInputField() => isFocused = true;
    }

    public class TMP_Dropdown : Selectable
    {
        public int value;
        public List<string> options = new List<string>();

        public void ClearOptions() { options.Clear(); value = 0; }
        public void AddOptions(List<string> newOptions) => options.AddRange(newOptions);
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public readonly string name;
        public readonly string binding;
        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed;

        public InputAction(string name = null, string binding = null)
        {
            this.name = name;
            this.binding = binding;
        }

        public void Enable() { enabled = true; InputSystem.enabledActions.Add(this); }
        public void Disable() { enabled = false; InputSystem.enabledActions.Remove(this); }

        internal void Perform(object value) => performed?.Invoke(new CallbackContext(value));

        public struct CallbackContext
        {
            readonly object value;
            internal CallbackContext(object value) { this.value = value; }
            public TValue ReadValue<TValue>() where TValue : struct => (TValue)Convert.ChangeType(value, typeof(TValue));
        }
    }

    public static class InputSystem
    {
        internal static readonly HashSet<InputAction> enabledActions = new HashSet<InputAction>();

        /// <summary>The host's hook: performs every enabled action bound to the control (as "&lt;Mouse&gt;/leftButton").</summary>
        public static void Perform(string binding, object value)
        {
            foreach (InputAction action in enabledActions.Where(a => a.binding == binding).ToArray()) action.Perform(value);
        }

        internal static void Clear() => enabledActions.Clear();
    }
}
