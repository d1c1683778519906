using UnityEngine;

public class IdManager : MonoBehaviour 
{
	#region Variables
	private const string APP_INSTALL_ID_KEY = "APP_INSTALL_ID";
	private static IdManager _current = null;
	
	public string Id 
	{
		get;
		private set;
	}
	
	public static IdManager Current
	{
		get { return _current; }
	}
	
	#endregion
	
	#region Awake
	void Awake()
	{
		_current = this;
	}

	#endregion

	#region Methods
	
	// Loads the stored install id, storing the device id when none is saved yet
	public void Initialize()
	{
		// Reuses the saved id, so the value stays the same between launches.
		Id = PlayerPrefs.GetString(APP_INSTALL_ID_KEY, string.Empty);

		if (string.IsNullOrEmpty(Id))
		{
			// The device id is stored only when none is saved, and is kept afterwards.
			Id = SystemInfo.deviceUniqueIdentifier; // Generate new id
			
			PlayerPrefs.SetString(APP_INSTALL_ID_KEY, Id);
			PlayerPrefs.Save();		
		}
	}
	
	#endregion
}
