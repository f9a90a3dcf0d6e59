using System.Collections.Generic;
using UnityEngine;

public class DestroyAllHeaderObjects : MonoBehaviour
{
    [SerializeField] private List<GameObject> headerObjects;

    /// <summary>
    /// destroys all of the game persisting header gameobjects
    /// </summary>
    void Start()
    {
        // Destroys the listed persistent objects and then itself on its first frame, so this runs
        // once.
        foreach (GameObject headerObj in headerObjects)
        {
            Destroy(headerObj);
        }
        Destroy(gameObject);
    }
}
