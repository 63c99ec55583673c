/*
 * Wraps a serialized bool whose read value callbacks can change without touching the stored value.
 * Each read passes a copy by ref through callback, and each subscriber sees the previous one's
 * result.
 */
using System;
using UnityEngine;

[Serializable]
public class ModifiableBool
{
    public delegate void CallbackDelegate(ref bool val);
    
    public CallbackDelegate callback;

    [SerializeField] private bool m_value;

    public bool Value
    {
        get
        {
            bool val = m_value;
            if (callback != null)
            {
                callback(ref val);
            }

            return val;
        }
    }

    /// <summary>
    /// Builds a new instance, so assigning a plain bool drops any callbacks.
    /// </summary>
    public static implicit operator ModifiableBool(bool val)
    {
        return new ModifiableBool() { m_value = val, };
    }

    public static implicit operator bool(ModifiableBool mod)
    {
        return mod.Value;
    }
}
