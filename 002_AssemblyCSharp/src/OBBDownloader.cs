/*
 * Gates startup on the Android expansion (OBB) file. Awake hides every panel. Start then either
 * shows a storage-not-available message, loads the Init scene when the main OBB file is already
 * present, or shows a download button wired to DownloadOBB. DownloadOBB asks GooglePlayDownloader
 * to fetch the file and runs a coroutine that polls for it every half second. Once the file
 * appears, the coroutine loads it through WWW and switches to Init on success.
 */
using System.Collections;
using UnityEngine;

public class OBBDownloader : MonoBehaviour
{
	public GameObject obbScreen;
	public GameObject obbText;
	public GameObject obbStorageNotAvailableText;
	public GameObject obbLoadingText;
	public UIButton downloadOBBButton;
	public Texture mediumTexture;
	public Material material;
	public SpriteRoot[] sprites;

	string _sceneToLoadWhenDone = "Init";
	string _expPath;
	bool _alreadyLogged = false;
	bool _downloadStarted = false;	

	void Awake ()
	{
		obbScreen.SetActive (false);
		obbText.SetActive (false);
		obbStorageNotAvailableText.SetActive (false);
		obbLoadingText.SetActive (false);
	}

	void Start ()
	{	
        material.mainTexture = mediumTexture;

		_expPath = null;

		_expPath = GooglePlayDownloader.GetExpansionFilePath ();
		
		// A null path means external storage cannot be used, so no download button is offered.
		if (_expPath == null) {
			obbScreen.SetActive (true);
			obbStorageNotAvailableText.SetActive (true);
			downloadOBBButton.gameObject.SetActive (false);
		} else {
	
			string mainPath = null;
			bool startDownloadProcess = false;
			bool loadNextLevel = false;

			mainPath = GooglePlayDownloader.GetMainOBBPath (_expPath);
			Debug.Log ("Exp path: " + _expPath);
			Debug.Log ("Main path: " + mainPath);
			
			if (mainPath != null) {
				// Logs the file name relative to the expansion directory, taking the main path to
				// begin with that directory.
				Debug.Log ("Main obb file: " + mainPath.Substring (_expPath.Length));
				loadNextLevel = true;
			} else {
				startDownloadProcess = true;
			}
			
			if (loadNextLevel) {
                Application.LoadLevel(_sceneToLoadWhenDone);
			} else {
				if (startDownloadProcess) {
					downloadOBBButton.actionToInvoke = DownloadOBB;
					obbScreen.SetActive (true);
					obbStorageNotAvailableText.SetActive (false);
					obbText.SetActive (true);
					downloadOBBButton.gameObject.SetActive (true);
				}
			}
		}

		// Runs on every branch, after the material's texture was swapped at the top of Start.
		for (int i = 0; i < sprites.Length; i++) {
            sprites[i].Reinitialize();
        }
    }

	public void DownloadOBB ()
	{
		Dbg.Log ("GooglePlayDownloader.FetchOBB();");
		GooglePlayDownloader.FetchOBB ();
		Dbg.Log ("StartCoroutine(LoadLevel());");
		StartCoroutine (LoadLevel ());
	}
	
	protected IEnumerator LoadLevel ()
	{
		string mainPath = null;

		// Wait for the expansion file to be available...
		do {
			yield return new WaitForSeconds (0.5f);

			mainPath = GooglePlayDownloader.GetMainOBBPath (_expPath);
			Debug.Log ("Waiting for mainPath: " + mainPath + " exp path is: " + _expPath);
		} while (mainPath == null);
		
		Dbg.Log ("Check #1");
		
		// Guards against a second coroutine, for example from pressing the button twice, reloading
		// the file after the first one got here.
		if (!_downloadStarted) {
			_downloadStarted = true;
			obbText.SetActive (false);
			obbLoadingText.SetActive (true);
			downloadOBBButton.gameObject.SetActive (false);

			Dbg.Log ("Check #2");

			string uri = "file://" + mainPath;
			Debug.Log ("Downloading: " + uri);

			WWW www = WWW.LoadFromCacheOrDownload (uri, 0);
			
			yield return www;
			
			// On error the loading text stays visible and no scene is loaded.
			if (www.error != null) {
				Debug.Log ("www error: " + www.error);
			} else {
				Dbg.Log ("Check #3a -> loading: " + _sceneToLoadWhenDone);
                Application.LoadLevel(_sceneToLoadWhenDone);
			}
		}
	}
}
