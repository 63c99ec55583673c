/*
 * Each time it is enabled, shows either the unlocked or the locked object. The unlocked one
 * appears only when the required item is equipped, the object lies at positive x, and a random
 * roll passes chance.
 */
using UnityEngine;

public class UnlockableObject : MonoBehaviour
{
    public Item requiredItem = null;
    public GameObject unlockedObject = null;
    public GameObject lockedObject = null;
    public float chance = 0.5f;

    private void Refresh()
    {
        bool unlocked = false;
        if (ItemManager.Instance && ItemManager.Instance.IsItemEquipped(requiredItem) && transform.position.x > 0)
        {
            // With chance 0.5, about half of the qualifying enables show the unlocked object.
            unlocked = Random.value <= chance;
        }

        unlockedObject.SetActive(unlocked);
        // Only lockedObject is optional; unlockedObject is used without a check.
        if (lockedObject)
       {
            lockedObject.SetActive(!unlocked);
        }
    }

    private void OnEnable()
    {
        Refresh();
    }

    private void OnDisable()
    {

    }
}
