using UnityEngine;

/// <summary>
/// Fires the enemy's weapon at its agro target while shooting is enabled.
/// </summary>
public class EnemyShooting : MonoBehaviour
{
    [SerializeField] private WeaponInterface weapon;
    private Transform target;

    private void Update()
    {
        if (target != null)
        {
            weapon.StartShooting((target.position - weapon.transform.position).normalized, gameObject);
        }
    }

    public void EnableEnemyShooting(Transform newTarget)
    {
        target = newTarget;
    }

    public void DisableEnemyShooting()
    {
        target = null;
        weapon.StopShooting();
    }
}
