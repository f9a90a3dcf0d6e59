using UnityEngine;

/// <summary>
/// Chases the agro target through EntityMovement. When the enemy dies, stops its shooting, reports it
/// and removes it.
/// </summary>
public class EnemyAI : MonoBehaviour
{
    [SerializeField] private float movementSpeed = 2f;
    [SerializeField] private float accelerationTime = 0.2f;
    [SerializeField] private float decelerationTime = 0.3f;
    private EntityMovement entityMovement;
    private Transform target;

    private void Awake()
    {
        entityMovement = GetComponent<EntityMovement>();
        GetComponent<EntityHealth>().events.OnDeath.AddListener(Die);
    }

    private void Update()
    {
        Vector2 direction = target == null ? Vector2.zero : ((Vector2)(target.position - transform.position)).normalized;
        entityMovement.MoveEntity(direction, direction * movementSpeed, accelerationTime, decelerationTime);
    }

    public void EnableEnemyMovement(Transform newTarget)
    {
        target = newTarget;
    }

    public void DisableEnemyMovement()
    {
        target = null;
    }

    // EnemyDied counts the enemy parent's children, so it is told before the enemy leaves it.
    private void Die()
    {
        GetComponent<EnemyShooting>().DisableEnemyShooting();
        GameManager.instance.EnemyDied();
        Destroy(gameObject);
    }
}
