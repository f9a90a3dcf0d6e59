using UnityEngine;

/// <summary>
/// Holds the Master RTPC of the Wwise Soundbank
/// </summary>
public class SetMasterVolumeRTPC : MonoBehaviour
{
    /// <summary>
    /// This component only holds the RTPC reference; nothing here sets its value.
    /// </summary>
    [SerializeField] public AK.Wwise.RTPC MasterVolumeRTPC;

    // Update is called once per frame
    void Update()
    {
        
    }
}
