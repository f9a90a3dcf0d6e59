using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Each new buff will derive from this class. Shows up in the unity editor as a scriptable object.
/// OnApplyBuff calls the functions you want to apply whenever that buff is unlocked/acquired.
/// ie. BmightBuff calls increasdmg for the player's assualt rifle by 10% Add the events using the
/// Editor.
/// </summary>
[CreateAssetMenu(fileName = "New BasicBuff", menuName = "Buffs/ BasicBuff")]
public class Buff : ScriptableObject
{
    /// <summary>
    /// Unity does not serialize auto-properties, so this flag lives only at runtime; buffables skip
    /// a buff while it is false.
    /// </summary>
    public bool active { get; set; }
    public Sprite image;
    public string description;
    [SerializeField] protected UnityEvent OnApplyBuff;
    public void ApplyBuff()
    {
        // The null-conditional covers an event that was never created.
        OnApplyBuff?.Invoke();
    }
}
