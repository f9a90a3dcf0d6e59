using UnityEngine;

/// <summary>
/// Fires its definition's projectile from the weapon, at most once per fire interval.
/// </summary>
public class WeaponInterface : MonoBehaviour
{
    [SerializeField] private WeaponDefinition weaponDefinition;
    private float lastShotTime = float.NegativeInfinity;

    /// <summary>
    /// Called each frame fire is held. A shooter with a PlayerInventory spends one round per shot and
    /// fires nothing without ammo.
    /// </summary>
    public void StartShooting(Vector2 direction, GameObject shooter)
    {
        if (Time.time - lastShotTime < weaponDefinition.fireInterval)
        {
            return;
        }
        PlayerInventory inventory = shooter.GetComponent<PlayerInventory>();
        if (inventory != null)
        {
            if (AmmoLeft(inventory) == 0)
            {
                return;
            }
            inventory.DecrementAmmo(weaponDefinition.ammoType);
        }
        lastShotTime = Time.time;

        GameObject shot = Instantiate(weaponDefinition.projectile, transform.position, Quaternion.identity);
        Projectile projectile = shot.GetComponent<Projectile>();
        projectile.velocity = direction * weaponDefinition.projectileSpeed;
        projectile.parent = shooter.transform;
    }

    /// <summary>
    /// Called once when fire is released. Shots are spaced by time alone, so there is nothing to
    /// wind down.
    /// </summary>
    public void StopShooting()
    {
    }

    private uint AmmoLeft(PlayerInventory inventory)
    {
        switch (weaponDefinition.ammoType)
        {
            case WeaponDefinition.AmmoType.SMG:
                return inventory.smgAmmo;
            case WeaponDefinition.AmmoType.Shotgun:
                return inventory.shotgunAmmo;
            default:
                return inventory.assaultAmmo;
        }
    }
}
