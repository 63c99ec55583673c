using UnityEngine;

/// <summary>
/// Abstract class for all equipment suit script
/// </summary>
public abstract class EquipMentSuit : MonoBehaviour
{
    /// <summary>
    /// When the EquipmentSuit is enabled
    /// </summary>
    protected abstract void OnEnable();

    /// <summary>
    /// When the EquipmentSuit is disabled
    /// </summary>
    protected abstract void OnDisable();
}
