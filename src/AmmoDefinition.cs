/*
 * Editor-created asset describing one ammo kind: its pickup and UI sprites, its type, and base
 * maximum and per-pickup amounts.
 */
using UnityEngine;

[CreateAssetMenu]
public class AmmoDefinition : ScriptableObject
{
    public enum AmmoType { Assault, SMG, Shotgun }
    [SerializeField] public Sprite collectibleSprite;
    [SerializeField] public Sprite UISprite;
    [SerializeField] public AmmoType ammoType = AmmoType.Assault;
    [SerializeField] public uint baseMaxAmmo = 100;
    [SerializeField] public uint basePickupAmount = 30;
}
