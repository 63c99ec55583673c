/*
 * Picks one message chain at random and passes each of its messages in order to
 * CommentManager.ShowMessage, storing the chosen index in PlayerPrefs under a key built from this
 * object's name so the next call, even in a later session, tries to pick a different chain.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable] //array can be used in inspector
public class CommentMessage
{
    [Multiline(5)]
    public string text;
    public CommentExpression expression;
}

public class CommentMessageBag : MonoBehaviour {

    [SerializeField] public List<MessageChain> chains = new List<MessageChain>();

    public string PreviousIndexKey
    {
        get
        {
            // The key comes from the GameObject name, so two bags with the same name share one
            // remembered index.
            return name + "_previous";
        }
    }

    public void Speak(bool setColer = false)
    {

        if (chains.Count > 0)
        {
            string previousKey = PreviousIndexKey;

            int index = UnityEngine.Random.Range(0, chains.Count);
            // With a single chain there is nothing else to pick, so the reroll is skipped.
            if (PlayerPrefs.HasKey(previousKey) && chains.Count > 1)
            {
                int previousIndex = PlayerPrefs.GetInt(previousKey);
                // Ten rerolls make a repeat unlikely but not impossible: with two chains, the
                // first pick plus ten rerolls all match the previous index with odds of 1 in 2048.
                int maxTries = 10;
                while (maxTries > 0 && index == previousIndex)
                {
                    index = UnityEngine.Random.Range(0, chains.Count);
                    --maxTries;
                }
            }

            chains[index].messages.ForEach((CommentMessage m) =>
            {
                CommentManager.Instance.ShowMessage(m, 0f, setColer);
            });

            PlayerPrefs.SetInt(previousKey, index);
        }
    }

    [System.Serializable]
    public class MessageChain
    {
        public List<CommentMessage> messages = new List<CommentMessage>();
    }

}
