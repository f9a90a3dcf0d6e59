using UnityEngine;

/// <summary>
/// Holds the SFX RTPC of the Wwise Soundbank
/// </summary>
public class SetSFXVolumeRTPC : MonoBehaviour
{
    /// <summary>
    /// This component only holds the RTPC reference; nothing here sets its value.
    /// </summary>
    [SerializeField] public AK.Wwise.RTPC SFXVolumeRTPC;

    // Update is called once per frame
    void Update()
    {
        
    }
}
