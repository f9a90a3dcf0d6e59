using UnityEngine;

/// <summary>
/// Creates a scriptable object of type int. When called, returns the int value with active buffs applied.
/// </summary>
[CreateAssetMenu(fileName = "New BuffableInt", menuName = "Buffables/ BuffableInt")]
public class BuffableInt : Buffable<int, NumericBuff>
{

    /// <summary>
    /// Applies buffs to value to be bufffed
    /// </summary>
    /// <param name="defaultValue_">value to be buffed</param>
    /// <returns>buffed value</returns>
    protected override int BuffedValue(int defaultValue_)
    {

        // Done in float so fractional multipliers are kept until the final cast.
        float val = defaultValue_;
        float additiveVal = 0;
        foreach (NumericBuff b in applicableBuffs)
        {
            if (b.active)
            {
                if (b.BuffType == NumericBuff.NumericBuffType.Additive)
                {
                    additiveVal = additiveVal + b.Value;
                }
                else
                {
                    val = val * b.Value;
                }
            }
        }
        // The cast truncates toward zero: base 10 with ×1.15 gives 11.5, which is returned as 11.
        return (int)(additiveVal + val);
    }
}
