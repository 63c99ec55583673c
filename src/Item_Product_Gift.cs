/*
 * A gift pack product: a bundle of coins, tokens and items granted on purchase.
 */
public class Item_Product_Gift : Item_Product
{
}
