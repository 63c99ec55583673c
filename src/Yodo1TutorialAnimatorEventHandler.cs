/*
 * Finds the tutorial trick GUI piece and starts its trick when StartTrick is called.
 */
using UnityEngine;

public class Yodo1TutorialAnimatorEventHandler : MonoBehaviour
{
    void StartTrick()
    {
        GUIPiece_Yodo1TutorialTrick trick = GUIPiece.Get<GUIPiece_Yodo1TutorialTrick>();
        trick.StartTrick();
    }
}
