using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Applies knockback to any attached entity (player or enemy). Intensity based on projectile.
/// </summary>
public class EntityKnockback : MonoBehaviour
{
    /// <summary>
    /// Called by Unity Event in Editor
    /// </summary>
    [System.Serializable]
    public struct EntityKnockbackEvents
    {
        public UnityEvent OnKnockBack;
    }
    
    private Rigidbody2D entityRigidbody;
    private bool applyKnockback = false;
    private Vector2 knockbackVelocity;
    private float lastKnockback;
    [SerializeField] private float knockbackInterval;
    [SerializeField] private LayerMask canCollideWith;
    public EntityKnockbackEvents events;

    /// <summary>
    /// Gets rigidbody
    /// </summary>
    private void Awake()
    {
        entityRigidbody = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Moves entity backwards by the knockback intensity
    /// </summary>
    /// <param name="dir">direction to knockback</param>
    /// <param name="knockbackIntensity"></param>
    public void ApplyKnockback(Vector2 dir, float knockbackIntensity)
    {
        knockbackVelocity = dir * knockbackIntensity;
        // Calls within knockbackInterval of the last applied knockback are ignored.
        if (Time.time - lastKnockback < knockbackInterval)
        {
            return;
        }
        DoKnockback();
        lastKnockback = Time.time;      
    }

    /// <summary>
    /// Performs last check for collisions in case the player would "phase" into an enemy due to knockback,
    /// and then applies the knockback
    /// </summary>
    private void DoKnockback()
    {
        // knockbackVelocity is used as a displacement, not a speed: direction (1,0) with intensity
        // 3 teleports the transform 3 units to the right in one step.
        Vector2 source = transform.position;
        Vector2 target = source + knockbackVelocity;
        Vector2 dir = (target - source).normalized;
        float dist = (target - source).magnitude;
        
        // The ray only tests canCollideWith layers. On a hit, the entity stops 0.25 units short of
        // the hit point, so it does not land inside that collider.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, knockbackVelocity.normalized, dist, canCollideWith);
        if (hit)
        {
            target = hit.point + dir * -0.25f;
        }
        transform.position = target;
        events.OnKnockBack.Invoke();
    }
}
