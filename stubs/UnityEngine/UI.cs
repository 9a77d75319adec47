// Stand-in for Unity's UnityEngine.UI (Selectable, Button, Slider, Image) and UnityEngine.Events (UnityEvent, UnityAction).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Slider : Selectable
    {
        private float _minValue, _maxValue = 1, _value;

        /// <summary>
        /// In this stub, setting wholeNumbers leaves the current value unrounded until the next
        /// set. Unity's setter applies it to the value at once.
        /// </summary>
        public bool wholeNumbers { get; set; }
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float minValue { get => _minValue; set { _minValue = value; Set(_value); } }
        public float maxValue { get => _maxValue; set { _maxValue = value; Set(_value); } }

        // Clamped to the range (and rounded with whole numbers); a change is announced.
        public float value { get => _value; set => Set(value); }

        private void Set(float input)
        {
            input = Mathf.Clamp(input, _minValue, _maxValue);
            if (wholeNumbers) input = System.MathF.Round(input);
            if (input == _value) return;
            _value = input;
            onValueChanged.Invoke(input);
        }
    }

    public class Image : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveListener(UnityAction call) => _calls.Remove(call);
        public void Invoke() { foreach (var call in _calls.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _calls.Remove(call);
        public void Invoke(T0 arg0) { foreach (var call in _calls.ToArray()) call(arg0); }
    }
}
