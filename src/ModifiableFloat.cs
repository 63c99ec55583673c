/*
 * Serialized float whose read value passes through addCallback and then multiplyCallback, leaving
 * m_value unchanged. For example, a stored 10 with an add of 5 and a multiply of 2 reads as 30.
 */
using System;
using UnityEngine;

[Serializable]
public class ModifiableFloat
{
    public delegate void CallbackDelegate(ref float val);
    
    [Tooltip("Addition modifiers are applied first")]
    public CallbackDelegate addCallback;

    [Tooltip("Multiply modifiers are applied second")]
    public CallbackDelegate multiplyCallback;

    [SerializeField] private float m_value;

    public float Value
    {
        get
        {
            float val = m_value;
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
    /// Converting from a float builds a new instance with no callbacks, so assigning one replaces
    /// any subscribers.
    /// </summary>
    public static implicit operator ModifiableFloat(float val)
    {
        return new ModifiableFloat() { m_value = val, };
    }

    public static implicit operator float(ModifiableFloat mod)
    {
        return mod.Value;
    }
}
