using System.Collections;
using UnityEngine;

/// <summary>
/// Stops time for a moment of real time. Overlapping freezes hold it until the last one ends, which
/// restores the time scale from before the first.
/// </summary>
public class FreezeFrame : MonoBehaviour
{
    private static FreezeFrame instance;
    private int activeFreezes;
    private float timeScaleBeforeFreeze;

    public static void EnableFreezeFrame(float seconds)
    {
        if (instance == null)
        {
            instance = new GameObject("FreezeFrame").AddComponent<FreezeFrame>();
            DontDestroyOnLoad(instance.gameObject);
        }
        if (instance.activeFreezes == 0)
        {
            instance.timeScaleBeforeFreeze = Time.timeScale;
        }
        instance.activeFreezes++;
        Time.timeScale = 0;
        instance.StartCoroutine(instance.Unfreeze(seconds));
    }

    private IEnumerator Unfreeze(float seconds)
    {
        yield return new WaitForSecondsRealtime(seconds);
        activeFreezes--;
        if (activeFreezes == 0)
        {
            Time.timeScale = timeScaleBeforeFreeze;
        }
    }
}
