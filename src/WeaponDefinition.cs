using UnityEngine;

/// <summary>
/// The data a weapon fires with: its projectile, the projectile's speed, the time between shots and
/// the ammo it spends.
/// </summary>
[CreateAssetMenu]
public class WeaponDefinition : ScriptableObject
{
    public enum AmmoType { Assault, SMG, Shotgun }

    public GameObject projectile;
    public float projectileSpeed = 10f;
    public float fireInterval = 0.2f;
    public AmmoType ammoType = AmmoType.Assault;
}
