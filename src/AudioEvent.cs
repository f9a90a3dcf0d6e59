using UnityEngine;

namespace DorsaFen.Audio
{
    /// <summary>
    /// A Wwise event kept as an asset, so scripts can post it without knowing Wwise.
    /// </summary>
    [CreateAssetMenu]
    public class AudioEvent : ScriptableObject
    {
        [SerializeField] private AK.Wwise.Event wwiseEvent;

        public void PostWwiseEvent(GameObject gameObject)
        {
            wwiseEvent.Post(gameObject);
        }
    }
}
