using UnityEngine;

/// <summary>
/// Holds the Music RTPC of the Wwise Soundbank
/// </summary>
public class SetMusicVolumeRTPC : MonoBehaviour
{
    /// <summary>
    /// This component only holds the RTPC reference; nothing here sets its value.
    /// </summary>
    [SerializeField] public AK.Wwise.RTPC MusicVolumeRTPC;

    // Update is called once per frame
    void Update()
    {
        
    }
}
