// Stand-in for TextMesh Pro's TMP_InputField: its text, focus, and the submit event raised when a
// line is entered.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_InputField : Behaviour
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public string text = "";
        public SubmitEvent onSubmit = new SubmitEvent();

        public bool isFocused { get; private set; }

        public void ActivateInputField()
        {
            isFocused = true;
        }

        /// <summary>
        /// What the Enter key does: the typed line is the text and onSubmit is raised with it.
        /// </summary>
        public void Submit(string line)
        {
            text = line;
            onSubmit.Invoke(text);
        }
    }
}
