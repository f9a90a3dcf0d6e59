// Stand-in for the Input System package: PlayerInput in its Send Messages mode, which calls
// On<Action>(InputValue) on the components of its object when an action happens.
using UnityEngine;

namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        private readonly object value;

        public InputValue(object value)
        {
            this.value = value;
        }

        public T Get<T>() => (T)value;

        /// <summary>
        /// For a button action: true on press, false on release.
        /// </summary>
        public bool isPressed => value is bool pressed && pressed;
    }

    public class PlayerInput : Behaviour
    {
        /// <summary>
        /// The device side: the action happened with this value (a Vector2, or whether the button is
        /// pressed).
        /// </summary>
        public void Perform(string actionName, object value)
        {
            gameObject.SendMessage("On" + actionName, new InputValue(value));
        }
    }
}
