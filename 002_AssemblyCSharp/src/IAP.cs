/*
 * Models an in-app product. An IAP keeps its product id, display text, category, purchased and
 * consumable flags, an optional Hashtable payload, and one IAPServerData that it creates itself.
 * StoreKitData and IAPServerData carry the same store text fields.
 */
using System.Collections;

public class StoreKitData {
	public string title = "...";
	public string description = "...";
	public string price = "...";
	public string currencySymbol = "...";
	public string currencyCode = "...";
	public string formattedPrice = "...";
}

public class IAPServerData {
	/// <summary>
	/// Stays zero until IAPManager stores DateTime.UtcNow.Ticks after a successful server update.
	/// </summary>
	public long lastUpdate = 0;

	public string title = "...";
	public string description = "...";
	public string price = "...";
	public string currencySymbol = "...";
	public string currencyCode = "...";
	public string formattedPrice = "...";
}

public class IAP {
	private string _productIdentifier;
	public string category;

	/// <summary>
	/// Exposed only through a getter, so callers edit its fields instead of replacing it.
	/// </summary>
	private IAPServerData _serverData = new IAPServerData();
	public string displayName = "...";
	public string description = "...";
	public Hashtable payload;

	public bool isPurchased = false;

	/// <summary>
	/// When true, IAPManager leaves isPurchased unchanged after a purchase or restore.
	/// </summary>
	public bool isConsumable = false;

	public IAPServerData ServerData { get { return _serverData; } }
	public string ProductIdentifier { get { return _productIdentifier; } }

	public IAP(string productIdentifier, string displayName, string description, string category, bool consumable) {
		_productIdentifier = productIdentifier;
		this.displayName = displayName;
		this.description = description;
		this.category = category;
		this.isConsumable = consumable;
	}
}
