using UnityEngine;


/// <summary>
/// Creates a scriptable object of type float. When called, returns the float value with active buffs applied.
/// </summary>
[CreateAssetMenu(fileName = "New BuffableFloat", menuName = "Buffables/ BuffableFloat")]
public class BuffableFloat : Buffable<float, NumericBuff>
{

    /// <summary>
    /// Applies buffs to value to be bufffed
    /// </summary>
    /// <param name="defaultValue_">value to be buffed</param>
    /// <returns>buffed value</returns>
    protected override float BuffedValue(float defaultValue_)
    {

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
        // Multipliers scale only the base, and additive values are added afterwards. For example,
        // base 10 with +5 and ×2 gives 10 × 2 + 5 = 25, not 30, whatever order the buffs are
        // listed in.
        return additiveVal + val;
        
    }
}
