/*
 * Shows the listed child objects, waits GameManager's loadingTime in real seconds, then hides
 * them. WaitForSecondsRealtime keeps counting even while Time.timeScale is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField] List<GameObject> children;
    public void PresentLoadingScreen()
    {
        StartCoroutine(Loading());
    }

    private IEnumerator Loading()
    {
        foreach (GameObject child in children)
        {
            child.SetActive(true);
        }

        yield return new WaitForSecondsRealtime(GameManager.instance.loadingTime);

        foreach (GameObject child in children)
        {
            child.SetActive(false);
        }
    }
}
