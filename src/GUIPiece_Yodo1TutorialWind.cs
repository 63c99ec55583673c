/*
 * The guided tutorial's wind overlay (eagle step), shown and hidden by Yodo1TutorialManager.
 */
public class GUIPiece_Yodo1TutorialWind : GUIPiece
{
}
