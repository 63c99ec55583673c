/*
 * The commentator: a face with an expression and a speech bubble showing a message (a localisation term) until
 * CommentManager hides it; setColor shows the message in the highlight colour.
 */
using UnityEngine;

public class GUIPiece_Commentator : GUIPiece
{
	public UISprite faceSprite;
	public UILabel messageLabel;
	public Color normalColor = Color.white;
	public Color highlightColor = Color.yellow;

	public void ShowMessage(string text, CommentExpression expression, bool setColor)
	{
		messageLabel.SetTerm(text);
		messageLabel.color = setColor ? highlightColor : normalColor;
		faceSprite.enabled = expression != CommentExpression.None;
		faceSprite.spriteName = expression.ToString();
		Show();
	}
}
