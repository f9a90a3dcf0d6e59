using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Tilemaps;

/// <summary>
/// Moves by its own velocity, bounces off walls a limited number of times, and damages entities
/// whose tag differs from the shooter's.
/// </summary>
public class Projectile : MonoBehaviour
{
    //Velocity of the projectile
    [HideInInspector] public Vector2 velocity = new Vector2(); 
    [SerializeField] List<string> collidable = new List<string>();

    [HideInInspector] public Transform parent;
    private string parentTag;

    [Header("Collision Properties")]
    [SerializeField] private float freezeFrameLength = 0.03f;
    [SerializeField] private float knockbackIntensity = 0.15f;

    [Header("Projectile Modifiers")]
    [SerializeField] private bool projectileShouldDecay = true;
    [SerializeField] private float projectileDecayLength = 1.5f;
    private float projectileDecayCounter;
    [SerializeField] private bool projectileCanBounce = true;
    [SerializeField] private float velocityDecayRatePerBounce = 0.75f;
    [SerializeField] private int numBounces = 2;
    [SerializeField] private float bounceMinAngle = 10;
    [SerializeField] private float boundMaxAngle = 80;
    private int bounceCount = 0;

    public ProjectileEvents events;
    [System.Serializable]
    public struct ProjectileEvents
    {
        public UnityEvent OnTerrainHit;
        public UnityEvent OnEntityHit;
        public UnityEvent OnProjectileDecay;
        public UnityEvent OnProjectileBounce;
    }

    //-----Used for doing CCD or Continuous Collision Detection
    private Rigidbody2D myRigi;
    private Collider2D myCol;
    private Vector2 previousPosition;
    public LayerMask layerMask = ~0;

    private float minimumExtent = 0;
    private float partialExtent = 0;
    private float sqrMinimumExtent = 0;
    public float skinWidth = .1f; //probably doesn't need to be modified, but it's here just in case
    // Start is called before the first frame update
    void Start()
    {
        projectileDecayCounter = 0;
        myRigi = GetComponent<Rigidbody2D>();
        myCol = GetComponent<Collider2D>();
        // parent has to be set before Start runs.
        parentTag = parent.tag;

        previousPosition = myRigi.position;
        // The smallest half-extent is the largest step that cannot jump through a wall. With
        // extents 0.2 by 0.3: minimum 0.2, partial 0.18, square 0.04.
        minimumExtent = Mathf.Min(myCol.bounds.extents.x, myCol.bounds.extents.y);
        partialExtent = minimumExtent * (1.0f - skinWidth);
        sqrMinimumExtent = minimumExtent * minimumExtent;
    }

    // Update is called once per frame
    void Update()
    {
        //-----Handles the Projectile Decay Timer
        if (projectileShouldDecay)
        {
            // Scaled time, so the decay timer stops while the game is paused.
            projectileDecayCounter += Time.deltaTime;
            if (projectileDecayCounter >= projectileDecayLength)
            {
                events.OnProjectileDecay.Invoke();
                Destroy(gameObject);
            }
        }
    }


    //Using FixedUpdate to account for framerate drops
    // Raycasts for future points that would exist within terrain based collision objects
    void FixedUpdate()
    {
        Vector2 movement = myRigi.position - previousPosition;
        float movementSqrMagnitude = movement.sqrMagnitude;

        // A raycast along the step is only needed when the step was longer than the smallest
        // half-extent.
        if (movementSqrMagnitude > sqrMinimumExtent)
        {
            float movementMagnitude = Mathf.Sqrt(movementSqrMagnitude);
            RaycastHit2D hitInfo = Physics2D.Raycast(previousPosition, movement.normalized, movementMagnitude, layerMask.value);

            if (hitInfo)
            {
                if (!hitInfo.collider)
                {
                    return;
                }

                // Puts the centre partialExtent before the hit point, so the collider overlaps the
                // wall by the skin fraction and a collision is registered.
                Vector2 hitPoint = hitInfo.point - (movement / movementMagnitude) * partialExtent;

                myRigi.position = hitPoint;
            }
        }

        // Position is moved by hand each physics step, not through the body's velocity.
        previousPosition = myRigi.position;
        myRigi.position += velocity * Time.fixedDeltaTime;
    }


    //Handles hits against walls and entities
    void OnCollisionEnter2D(Collision2D other)
    {
        string otherTag = other.transform.tag;
        if (collidable.Contains(otherTag))
        {
            if (otherTag == "Wall")
            {
                events.OnTerrainHit.Invoke();
                if (projectileCanBounce)
                {
                    // Only the first contact's normal is used for the reflection.
                    BounceProjectile(other.contacts[0].normal);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
            else
            {
                // Non-wall tags in collidable must have EntityHealth and EntityKnockback
                // components.
                if (!ProjectileCollisionTagEqual(otherTag, parentTag))
                {
                    events.OnEntityHit.Invoke();
                    other.transform.GetComponent<EntityHealth>().DealDamage(1);
                    // Knockback pushes along the projectile's direction of travel.
                    other.transform.GetComponent<EntityKnockback>().ApplyKnockback(velocity.normalized, knockbackIntensity);

                    FreezeFrame.EnableFreezeFrame(freezeFrameLength);
                    Destroy(gameObject);
                }
                else if (ProjectileCollisionTagEqual(otherTag, parentTag))
                {
                    // A projectile touching something with the shooter's tag stops colliding with
                    // it and keeps flying.
                    Physics2D.IgnoreCollision(myCol, other.transform.GetComponent<Collider2D>());
                }
            }
        }
    }

    //Checks if two tags are equal
    private bool ProjectileCollisionTagEqual(string otherTag, string parentTag)
    {
        if (otherTag == parentTag)
        {
            return true;
        }
        return false;
    }

    //Takes the previous velocity vector and reflects it across the normal vector to create the bouncing off walls path
    private void BounceProjectile(Vector2 normal)
    {
        // Both limits are exclusive, so near head-on and grazing hits both end the projectile.
        float angle = MathLibrary.AngleBetweenVectors(velocity, -normal);
        bool angleTest = false;
        if (bounceMinAngle < angle && angle < boundMaxAngle)
        {
            angleTest = true;
        }
        //First we need to count the number of bounces
        bounceCount++;

        //Checking if the projectile has exceeded the maximum number of bounces and the bounce angle was not in range
        if (bounceCount > numBounces || !angleTest)
        {
            events.OnProjectileDecay.Invoke();
            Destroy(gameObject);
            return;
        }

        //Performing a reflection of the velocity vector across the normal vector provided
        //Modifying the new velocity vector based upon the decay rate 
        //Finally updating the rotation of the gameObject so that the direction is updated for outsiders
        events.OnProjectileBounce.Invoke();
        velocity = MathLibrary.ReflectVectorAcrossNormal(velocity, normal);
        // The rate is the share of speed lost. 0.75 keeps a quarter, so 20 becomes 5.
        velocity *= 1f - velocityDecayRatePerBounce;
        transform.rotation = Quaternion.identity;
        Vector2 velocityNormalized = velocity.normalized;
        // Minus 90 so the sprite's up axis points along the new velocity.
        transform.Rotate(0f, 0f, Mathf.Atan2(velocityNormalized.y, velocityNormalized.x) * Mathf.Rad2Deg - 90);
    }
}
