/*
 * Pops a localized speech bubble in, holds it for speechDuration, then shrinks it away and plays a
 * random UI sound. Every entry point first calls StopAllTweens, so a new show or hide never runs
 * alongside an earlier animation. Enabling, disabling and application pause events put the bubble
 * back at zero scale.
 */
using UnityEngine;

public class GUISpeechBubble : MonoBehaviour
{
    public GameObject speechBubbleRoot;
    public UILabel speechLabel;
    public Sound[]  speechSounds;

    public float    speechDuration  = 2.0f;

    GoTweenChain m_speechChainTween;

    public void ShowSpeech(string speechTerm, string speechParameter)
    {
        speechBubbleRoot.SetActive(true);
        GUIUtils.SetTerm(speechLabel, speechTerm, speechParameter);
        StopAllTweens();

        // The chain grows the bubble from nothing, so it is on screen for 0.4 + speechDuration +
        // 0.2 seconds, which is 2.6 s with the default 2.0.
        speechBubbleRoot.transform.localScale = Vector3.zero;

        m_speechChainTween = new GoTweenChain()
            .append(new GoTween(speechBubbleRoot.transform, 0.4f, new GoTweenConfig()
                .setEaseType(GoEaseType.BackOut)
                .scale(1.0f)))
            .appendDelay(speechDuration)
            .append(new GoTween(speechBubbleRoot.transform, 0.2f, new GoTweenConfig()
                .setEaseType(GoEaseType.BackIn)
                .scale(0.0f)));
        // Go drops the chain once it ends, but the field still points at it until the next
        // StopAllTweens clears it.
        m_speechChainTween.autoRemoveOnComplete = true;
        m_speechChainTween.play();

        SoundManager.Instance.PlayRandomSound(speechSounds, SoundGroup.UI);
    }

    public void HideSpeech(bool animate)
    {
        StopAllTweens();

        if (animate) {
            // This tween is not kept in m_speechChainTween, so only the target-based kill in
            // StopAllTweens can stop it.
            Go.to(speechBubbleRoot.transform, 0.2f, new GoTweenConfig()
                .setEaseType(GoEaseType.BackIn)
                .scale(0.0f));
        }
        else {
            speechBubbleRoot.transform.localScale = Vector3.zero;
        }
    }

    void StopAllTweens()
    {
        // The chain is removed through its stored reference, and tweens aimed at the transform or
        // at the root object are killed by target.
        if (m_speechChainTween != null) {
            Go.removeTween(m_speechChainTween);
            m_speechChainTween = null;
        }
        // The Unity object check skips the kills when the root is unassigned or already destroyed.
        if (speechBubbleRoot) {
            Go.killAllTweensWithTarget(speechBubbleRoot.transform);
            Go.killAllTweensWithTarget(speechBubbleRoot);
        }
    }

    void OnEnable()
    {
        StopAllTweens();
        
        // Clearing the label means no text from an earlier speech shows before the next
        // ShowSpeech.
        speechLabel.text = string.Empty;
        speechBubbleRoot.transform.localScale = Vector3.zero;
    }

    void OnDisable()
    {
        StopAllTweens();

        speechBubbleRoot.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Runs on both pause and resume and hides the bubble instantly, without the shrink animation.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        HideSpeech(false);
    }
}
