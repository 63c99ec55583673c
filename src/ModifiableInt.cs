/*
 * Serialized int whose read value passes through addCallback and then multiplyCallback, leaving
 * m_value unchanged. For example, a stored 3 with an add of 1 and a multiply of 3 reads as 12.
 */
using System;
using UnityEngine;

[Serializable]
public class ModifiableInt
{
    public delegate void CallbackDelegate(ref int val);
    
    [Tooltip("Addition modifiers are applied first")]
    public CallbackDelegate addCallback;

    [Tooltip("Multiply modifiers are applied second")]
    public CallbackDelegate multiplyCallback;

    [SerializeField] private int m_value;

    public int Value
    {
        get
        {
            int val = m_value;
            if (addCallback != null)
            {
                addCallback(ref val);
            }

            if (multiplyCallback != null)
            {
                multiplyCallback(ref val);
            }

            return val;
        }
    }

    /// <summary>
    /// Converting from an int builds a new instance with no callbacks, so assigning one replaces
    /// any subscribers.
    /// </summary>
    public static implicit operator ModifiableInt(int val)
    {
        return new ModifiableInt() { m_value = val, };
    }

    public static implicit operator int(ModifiableInt mod)
    {
        return mod.Value;
    }
}
