// Stand-in for the iOS StoreKit plugin's product type; the game only names it in a handler's signature.
public class StoreKitProduct
{
}
