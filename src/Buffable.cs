using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Buffable scriptable object class for any stat that buffs can apply to. Maintains a list of all relevant buffs
/// regardless of active or inactive.
/// </summary>
/// <typeparam name="T">return type</typeparam>
/// <typeparam name="S">type of buff, derived from Buff scriptable object</typeparam>
public abstract class Buffable<T, S> : ScriptableObject
{

    /// <summary>
    /// Base value before buffs; Get() with no argument buffs this value.
    /// </summary>
    [SerializeField] protected T defaultValue;
    /// <summary>
    /// Holds every buff that can touch this stat, active or not; inactive buffs are skipped when
    /// the value is computed, so they can be switched on later without editing the list.
    /// </summary>
    [SerializeField] protected List<S> applicableBuffs = new List<S>();

    public T DefaultValue
    {
        get { return defaultValue; }
        private set { defaultValue = value; }
    }

    /// <summary>
    /// returns the calculated value after buffs are applied
    /// </summary>
    /// <returns>buffed value</returns>
    public T Get()
    {
        return BuffedValue(defaultValue);
    }

    /// <summary>
    /// returns the calculated value after buffs are applied from a passed in defaultValue
    /// </summary>
    /// <param name="defaultValue_">value to be buffed</param>
    /// <returns>buffed value</returns>
    public T Get(T defaultValue_)
    {
        // Uses the caller's value instead of the stored default, with the same list of buffs.
        return BuffedValue(defaultValue_);
    }

    /// <summary>
    /// returns the calculated value after buffs are applied from a passed in defaultValue
    /// </summary>
    /// <param name="defaultValue_">value to be buffed</param>
    /// <returns>buffed value</returns>
    protected abstract T BuffedValue(T defaultValue_);
}
