/*
 * Shakes the main camera. While shakeDuration is positive, each frame moves it to a random offset
 * within shakeAmount of the position saved on enable. When the timer runs out, it snaps back to
 * that position.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private Transform camTransform;
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1.0f;

    public float shakeDuration;

    private Vector3 originalPos;

    void Awake()
    {
        if (camTransform == null)
        {
            camTransform = Camera.main.GetComponent(typeof(Transform)) as Transform;
        }

    }

    void OnEnable()
    {
        originalPos = camTransform.localPosition;
    }

    void Update()
    {
        if (shakeDuration > 0)
        {
            camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

            // With decreaseFactor 2, a shakeDuration of 0.5 ends after about 0.25 seconds.
            shakeDuration -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            shakeDuration = 0f;
            camTransform.localPosition = originalPos;
        }
    }
}
