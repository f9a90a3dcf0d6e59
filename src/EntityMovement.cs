using UnityEngine;

/// <summary>
/// Drives an entity's Rigidbody2D velocity toward a target velocity at a steady rate.
/// </summary>
public class EntityMovement : MonoBehaviour
{
    private Rigidbody2D entityRigidbody;
    private float topSpeed;

    private void Awake()
    {
        entityRigidbody = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Called each frame. The target is reached from rest in accelerationTime; with a zero direction
    /// the body slows from its last target speed to rest in decelerationTime.
    /// </summary>
    public void MoveEntity(Vector2 direction, Vector2 velocity, float accelerationTime, float decelerationTime)
    {
        if (direction == Vector2.zero)
        {
            entityRigidbody.velocity = Vector2.MoveTowards(entityRigidbody.velocity, Vector2.zero,
                topSpeed / decelerationTime * Time.deltaTime);
            return;
        }
        topSpeed = velocity.magnitude;
        entityRigidbody.velocity = Vector2.MoveTowards(entityRigidbody.velocity, velocity,
            topSpeed / accelerationTime * Time.deltaTime);
    }
}
