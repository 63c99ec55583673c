/*
 * Picks at random which children are shown each time the object is enabled. If the overall chance
 * roll fails, every child is hidden. Otherwise, when overrides exist, one override child is picked
 * by weight and moved to a random local offset. With no overrides, one child out of all children
 * is picked uniformly. Override children are hidden on Awake and on disable.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomChild : MonoBehaviour
{
    [System.Serializable]
    public class ChanceOverride
    {
        public GameObject child;
        public float chance = 1.0f;
        public Vector2Range randomOffset = new Vector2Range();
    }

    public float chance = 1.0f;
    public List<ChanceOverride> chanceOverrides = new List<ChanceOverride>();

    private void Awake()
    {
        foreach (ChanceOverride item in chanceOverrides)
        {
            item.child.SetActive(false);
        }
    }

    private void OnDisable()
    {
        foreach (ChanceOverride item in chanceOverrides)
        {
            item.child.SetActive(false);
        }
    }

    private void OnEnable()
    {
        if (Random.value > chance)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        else if (chanceOverrides.Count > 0)
        {
            float max = 0;
            foreach (ChanceOverride item in chanceOverrides)
            {
                max += item.chance;
            }

            // Weighted pick: each chance is subtracted until the roll falls inside one. For
            // example, chances 1, 2, 1 with a roll of 2.5 skip the first (1.5 left) and pick the
            // second. Children not listed as overrides keep their current state.
            float randomChance = Random.Range(0.0f, max);
            bool hasMatchedRandom = false;
            foreach (ChanceOverride item in chanceOverrides)
            {
                if (!hasMatchedRandom && randomChance < item.chance)
                {
                    item.child.transform.localPosition = item.randomOffset.GetRandomValue();
                    item.child.SetActive(true);
                    hasMatchedRandom = true;
                }
                else
                {
                    randomChance -= item.chance;
                    item.child.SetActive(false);
                }
            }
        }
        else
        {
            int selectedChild = Random.Range(0, transform.childCount);
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(i == selectedChild);
            }
        }
    }
}
