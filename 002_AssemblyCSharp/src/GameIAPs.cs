/// IglooIAP Plugin
/// game specific Game IAPs

using System.Collections.Generic;

/// <summary>
/// Reports exactly one purchasable item, the product id in UnlockAllLevels, described as unlocking
/// all multiplayer levels and units.
/// </summary>
public class GameIAPs : IGameIAPs {

	public const string UnlockAllLevels = "castleraid2.unlockmultiplayer";

	public IAP[] GetAvailableIAPs()
	{
		List<IAP> availableIAPs = new List<IAP>();
		availableIAPs.Add(new IAP(UnlockAllLevels, "Unlock all multiplayer", "Unlock all levels and units in multiplayer instantly", "levels", false));

		return availableIAPs.ToArray();
	}
}
