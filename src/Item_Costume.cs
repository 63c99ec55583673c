/*
 * A costume for the player model; imageName names its portrait texture.
 */
public class Item_Costume : Item
{
}
