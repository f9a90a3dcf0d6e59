/*
 * When a collider tagged Player enters its trigger, spawns the configured item at the chest's
 * position, posts the open sound, invokes the open event, then destroys the chest.
 */
using UnityEngine;
using UnityEngine.Events;
using DorsaFen.Audio;

public class ChestInteractions : MonoBehaviour
{
    public GameObject itemToSpawn;
    public AudioEvent onOpenSFX;
    public UnityEvent onOpenEvent;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            Instantiate(itemToSpawn, transform.position, Quaternion.identity);
            onOpenSFX.PostWwiseEvent(gameObject);
            onOpenEvent.Invoke();
            // Destruction comes after the spawn and event.
            Destroy(gameObject);
        }
    }
}
