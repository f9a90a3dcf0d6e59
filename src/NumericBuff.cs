using UnityEngine;

/// <summary>
/// Child of buff. scriptable object that specializes in buffing numeric values like floats or ints. Indicates
/// additive versus multiplicative buffs
/// </summary>
[CreateAssetMenu(fileName = "New NumericBuff", menuName = "Buffs/ NumericBuff")]
public class NumericBuff : Buff
{
    /// <summary>
    /// Additive values are summed on top of the result. Multiplicative values scale the base, so 1
    /// leaves it unchanged and 0 zeroes it.
    /// </summary>
    public enum NumericBuffType { Additive, Multiplicative}

    [SerializeField]
    private NumericBuffType buffType = NumericBuffType.Additive;
    [SerializeField]
    private float value = 0;

    public NumericBuffType BuffType { get => buffType; private set => buffType = value; }
    public float Value { get => value; private set => this.value = value; }
}
