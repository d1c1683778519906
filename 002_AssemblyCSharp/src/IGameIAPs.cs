/// <summary>
/// Supplies IAP entries, the type IIAPPlatformManager's Initialize and PurchaseIAP take.
/// </summary>
public interface IGameIAPs
{
	IAP[] GetAvailableIAPs();
}
