/*
 * Scrolls a UIScrollView by itself after the user has left it alone for delayAfterDrag seconds,
 * easing up to maxScrollSpeed and turning around when the view stops moving against its bounds. A
 * finished drag, outside movement, momentum or touches restart the wait through ResetDelay.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIAutoScroll : MonoBehaviour
{
    public UIScrollView scrollView;
    public float delayAfterDrag = 2.0f;
    public float timeToMaxScrollSpeed = 1.0f;
    public Vector3 maxScrollSpeed = new Vector3(0, 100, 0);

    // Assumed to never change.
    public const float stationaryEpsilonSqr = 0.01f;

    /// <summary>
    /// Number of recent positions that must all lie within 0.1 units of the newest, the square root
    /// of stationaryEpsilonSqr, before the direction flips.
    /// </summary>
    public const int positionHistoryLength = 5;

    /// <summary>
    /// Newest position first. Every ResetDelay clears it, so it only fills during uninterrupted
    /// auto-scrolling.
    /// </summary>
    List<Vector3> m_positionHistory = new List<Vector3>();
    float m_lastDraggedTime;

    bool m_reverseDirection;

	void OnEnable()
    {
        scrollView.onDragFinished += OnDragged;
        m_reverseDirection = false;

        ResetDelay();

        RecalculateBounds();
		// Invoke recalc bounds a second later
		Invoke ("RecalculateBounds", 1 );
    }

    /// <summary>
    /// OnEnable calls this through Invoke and OnDisable cancels it through CancelInvoke, both by
    /// its name, so renaming it silently stops the delayed call.
    /// </summary>
    void RecalculateBounds() {
        scrollView.InvalidateBounds();
    }

    void OnDisable()
    {
        scrollView.onDragFinished -= OnDragged;

		CancelInvoke ("RecalculateBounds");
    }

    public void ResetDelay()
    {
        m_lastDraggedTime = Time.realtimeSinceStartup;
        m_positionHistory.Clear();
    }

    void OnDragged()
    {
        ResetDelay();
    }

    void Update()
    {
        if (maxScrollSpeed.y != 0 && scrollView.shouldMoveVertically
         || maxScrollSpeed.x != 0 && scrollView.shouldMoveHorizontally)
        {
            float delta = Time.realtimeSinceStartup - m_lastDraggedTime;
            // Worked example with the defaults: 2.5 s after the last drag, speedModifier is (2.5 -
            // 2) / 1 = 0.5, so the view moves at half speed; from 3 s on it stays at 1.
            if (delta > delayAfterDrag)
            {
                // If item has been moved outside of here of the momentum is increasing then reset.
                if ((m_positionHistory.Count > 0 && m_positionHistory[0] != scrollView.gameObject.transform.localPosition)
                 || Mathf.Abs(scrollView.currentMomentum.sqrMagnitude) > 0.1f || UICamera.touchCount > 0)
                {
                    ResetDelay();
                }
                else
                {
                    // Ease up to max speed
                    float speedModifier = Mathf.Clamp01((delta - delayAfterDrag) / timeToMaxScrollSpeed);
                    float direction = m_reverseDirection? -1.0f : 1.0f;

                    scrollView.MoveRelative(maxScrollSpeed * Time.deltaTime * speedModifier * direction);

                    // Stop when we reach the bounds, setting reverse mode/
                    scrollView.RestrictWithinBounds(true/*instant*/);

                    // If we stop reVerse direction.
                    m_positionHistory.Insert(0, scrollView.gameObject.transform.localPosition);
                    // The check first runs once six positions exist; one is dropped so five are
                    // compared, each against the newest. Reversing calls ResetDelay, so the view
                    // pauses for delayAfterDrag seconds and eases up again before moving the other
                    // way.
                    if (m_positionHistory.Count > positionHistoryLength) {
                        // Discard last point
                        m_positionHistory.RemoveAt(m_positionHistory.Count - 1);

                        // If all up to date points are identical
                        bool isStationary = m_positionHistory.TrueForAll((p)=>{
                            return (p - m_positionHistory[0]).sqrMagnitude < stationaryEpsilonSqr;
                        });

                        if (isStationary) {
                            // Reverse.
                            m_reverseDirection = !m_reverseDirection;
                            ResetDelay();
                        }
                    }
                }
            }
        }
    }
}
