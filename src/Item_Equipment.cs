/*
 * Skis or a snowboard; modelBooleanName is the animator bool the player model sets when it is
 * equipped ("ski", "snowboard").
 */
public class Item_Equipment : Item
{
	public string modelBooleanName = "ski";
}
