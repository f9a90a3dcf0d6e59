// Stand-in for Wwise's AK.Wwise types: an Event posts by printing its name and the object it was
// posted on; an RTPC only holds its name. No sound plays.
using System;
using UnityEngine;

namespace AK.Wwise
{
    [Serializable]
    public class Event
    {
        public string Name = "";

        public uint Post(GameObject gameObject)
        {
            Debug.Log("Wwise event " + Name + " posted on " + gameObject.name);
            return 1;
        }
    }

    [Serializable]
    public class RTPC
    {
    }
}
