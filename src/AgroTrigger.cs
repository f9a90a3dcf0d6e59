using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Deals with when the player enters or exits enemy's "agro" trigger zone. Attached to child trigger object of enemies.
/// </summary>
public class AgroTrigger : MonoBehaviour
{
    /// <summary>
    /// Called in Unity Events in Editor
    /// </summary>
    [System.Serializable]
    public struct AgroEvents
    {
        public UnityEvent OnPlayerAgroEnter;
        public UnityEvent OnPlayerAgroExit;
    }
    
    [SerializeField] private EnemyAI enemyAI;
    [SerializeField] private EnemyShooting enemyShooting;
    [SerializeField] private bool requireLineOfSight;
    private bool enemyAgroed;
    public AgroEvents events;

    /// <summary>
    /// Agros (an enemy is triggered when the player is within their agro range) the enemy and adjusting their position
    /// (within the trigger zone) to the player if there is line of sight.
    /// </summary>
    /// <param name="otherCollider"></param>
    private void OnTriggerStay2D(Collider2D otherCollider)
    {
        // enemyAgroed stops re-agroing every physics step while the player stays inside. Until
        // agro succeeds, the line-of-sight check is retried each step.
        if (otherCollider.tag == "Player" && !enemyAgroed)
        {
            GameObject playerObj = otherCollider.gameObject;
            if (requireLineOfSight)
            {
                Vector2 dirToPlayer = playerObj.transform.position - transform.position;
                // No distance limit and no layer mask: the first collider the ray meets must be
                // tagged Player, so any collider in between blocks agro.
                RaycastHit2D hit = Physics2D.Raycast(transform.position, dirToPlayer);

                if (hit.transform.tag == "Player")
                {
                    AgroEnemy(playerObj);
                }
            }

            else
            {
                AgroEnemy(playerObj);
            }
        }
    }

    /// <summary>
    /// Ends agro when player leaves agro zone, invoking the OnPlayerAgroExit Unity event.
    /// </summary>
    /// <param name="collider"></param>
    private void OnTriggerExit2D(Collider2D collider)
    {
        // Only acts if agro had begun, so leaving before being seen never raises the exit event.
        if (collider.tag == "Player" && enemyAgroed)
        {
            enemyAI.DisableEnemyMovement();
            enemyShooting.DisableEnemyShooting();
            events.OnPlayerAgroExit.Invoke();
            enemyAgroed = false;
        }
    }

    /// <summary>
    /// Begins agro when player encounters agro zone, invoking the OnPlayerAgro Unity event.
    /// </summary>
    /// <param name="playerObj"></param>
    private void AgroEnemy(GameObject playerObj)
    {
        enemyAI.EnableEnemyMovement(playerObj.transform);
        enemyShooting.EnableEnemyShooting(playerObj.transform);
        events.OnPlayerAgroEnter.Invoke();
        enemyAgroed = true;
    }
}
