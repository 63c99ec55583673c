/*
 * On a line slide, calls ShowMessagesAndComplete when both the player category and the collision
 * handler category pass their filters and a chance roll succeeds.
 */
using UnityEngine;

public class Comment_LineSlide : Comment {
    public string[] playerCategories;
    public string[] collisionHandlerCategories;
    public float chance = 0.25f;

    void OnLineSlide(Player player, CollisionHandler collisionHandler)
    {
        // An empty category array skips that filter.
        if (playerCategories.Length <= 0 || CheckCategory(player.category, playerCategories))
        {
            if (collisionHandlerCategories.Length <= 0 || CheckCategory(collisionHandler.category, collisionHandlerCategories))
            {
                if (Random.value <= chance)
                {
                    ShowMessagesAndComplete();
                }
            }
        }
    }

    /// <summary>
    /// Does a linear search by string equality and returns false for an empty array, so callers
    /// test the array length first.
    /// </summary>
    bool CheckCategory(string category, string[] inCategories)
    {
        foreach (var c in inCategories) if (category == c) return true;
        return false;
    }

    protected void OnEnable()
    {
        Stunt_LineSlide.OnLineSlide += OnLineSlide;
    }

    protected void OnDisable()
    {
        Stunt_LineSlide.OnLineSlide -= OnLineSlide;
    }
}
