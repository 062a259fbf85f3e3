/*
 * Outcomes of a purchase restore: no connection, nothing found, or success.
 */
namespace Assets.Scripts.Managers
{
	public enum RestorePurchasesResult
	{
		NoConnection,
		NoAnyPurchases,
		Success
	}
}
