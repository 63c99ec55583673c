/*
 * The guided tutorial's hand overlay (rotate step), shown and hidden by Yodo1TutorialManager.
 */
public class GUIPiece_Yodo1TutorialHand : GUIPiece
{
}
