/*
 * A money product that buys a function rather than goods, such as an instant revive.
 */
public class Item_Product_Func : Item_Product
{
	public const string PRODUCT_FUNC_RELIVE = "product_func_relive";
}
