/*
 * A collectable set shown in the shop's collection tab; owned once bought or given.
 */
public class Item_Collection : Item
{
}
