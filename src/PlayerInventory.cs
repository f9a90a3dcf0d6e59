/*
 * Holds an ammo count for each type. Restock adds a pickup amount keyed by
 * AmmoDefinition.AmmoType, and DecrementAmmo removes one round keyed by WeaponDefinition.AmmoType.
 * The two enums are linked only by the names of their cases.
 */
using UnityEngine;

public class PlayerInventory : MonoBehaviour
{
    public uint assaultAmmo = 100;
    public uint smgAmmo = 0;
    public uint shotgunAmmo = 0;

    public WeaponInterface primaryWeaponInterface;
    public WeaponInterface secondaryWeaponInterface;

    public void Restock(uint amount, AmmoDefinition.AmmoType ammoType)
    {
        // A type with no matching case leaves every count unchanged.
        switch (ammoType)
        {
            case AmmoDefinition.AmmoType.Assault:
                assaultAmmo += amount;
                break;

            case AmmoDefinition.AmmoType.SMG:
                smgAmmo += amount;
                break;

            case AmmoDefinition.AmmoType.Shotgun:
                shotgunAmmo += amount;
                break;
        }
    }

    public void DecrementAmmo(WeaponDefinition.AmmoType ammoType)
    {
        switch (ammoType)
        {
            case WeaponDefinition.AmmoType.Assault:
                assaultAmmo--;
                break;

            case WeaponDefinition.AmmoType.SMG:
                smgAmmo--;
                break;

            case WeaponDefinition.AmmoType.Shotgun:
                shotgunAmmo--;
                break;
        }
    }
}
