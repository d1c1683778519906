/*
 * Decides when to show a rate-this-app prompt on Android and handles the answer. Initialize must
 * be called with the app version first; it loads the stored counter and never-ask flag from
 * PlayerPrefs. Each TryToAsk call increments and saves the counter, and shows the alert only on
 * the call where the counter equals askAfterNumberOfTimes. Button clicks arrive through
 * EtceteraAndroidManager while the component is enabled. They open the store page, set the
 * never-ask flag, or reset the counter.
 */
using UnityEngine;
using System;

public class AskForReview : MonoBehaviour
{
    const string KEY_NUMBER_OF_TIMES_TRIED = "NUMBER_OF_TIMES_TRIED";
    const string KEY_NEVER_ASK_AGAIN = "NEVER_ASK_AGAIN";
    const string YES_RATE_IT = "Yes, rate it!";
    const string DONT_ASK_AGAIN = "Don't ask again";
    const string REMIND_ME_LATER = "Remind me later";

    /// <summary>
    /// The prompt fires on the call where the counter reaches exactly this value; 10 means the
    /// tenth TryToAsk since the count was last reset.
    /// </summary>
    public int askAfterNumberOfTimes = 10;

    public string nameOfApp = "Castle Raid 2";
    public string appId = string.Empty;
    public string androidPackageId = string.Empty;

    private string _message = "Please rate this update on App Store so that we can continue adding more great stuff to the game!";
    private string _appVersion = string.Empty;
    private string _title;
    private int _numberOfTimesTried;
    private bool _neverAskAgain;
    private string[] _buttons;

    void OnEnable ()
    {
        EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClicked;
    }

    void OnDisable ()
    {
        EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClicked;
    }

    void Awake ()
    {
        // Built once in Awake from the inspector value, so changing nameOfApp later does not
        // update the title.
        _title = "Enjoy " + nameOfApp + "?";
    }

    public void Initialize (string appVersion)
    {
        _appVersion = appVersion;
        // alertButtonClicked compares the clicked text against these same constants, so captions
        // and cases must stay identical.
        _buttons = new string[]{YES_RATE_IT, DONT_ASK_AGAIN, REMIND_ME_LATER};

        LoadStoredReviewsData(_appVersion);
    }

    // Use this for initialization
    void Start ()
    {
    }

    void alertButtonClicked (string text)
    {
        // Matches on the button's caption; any other text is ignored.
        switch (text)
        {
            case YES_RATE_IT:
                OpenRateAppURL();
                break;
            case DONT_ASK_AGAIN:
                _neverAskAgain = true;
                SaveReviewDatas(_appVersion);
                break;
            case REMIND_ME_LATER:
                // Resetting to zero means the prompt returns after another askAfterNumberOfTimes
                // attempts.
                _numberOfTimesTried = 0;
                SaveReviewDatas(_appVersion);
                break;
        }
    }

    public void OpenRateAppURL ()
    {
        string url = "https://play.google.com/store/apps/details?id=" + androidPackageId + "&reviewId=0";
        Application.OpenURL(url);
    }
    
    public bool TryToAsk ()
    {
        // Only logs; the attempt still goes ahead and saves its count under an empty version
        // string.
        if (_appVersion == string.Empty)
        {
            Debug.LogError("Warning! Ask for review not initialized!");
        }

        // The never-ask check comes first, so once it is set the counter stops increasing.
        if (!_neverAskAgain && ShouldAsk())
        {
            ShowAskForReview();
            return true;
        }

        return false;
    }

    void ShowAskForReview ()
    {
        // Only the first two captions are passed to the alert.
        EtceteraAndroid.showAlert (_title, _message, _buttons[0], _buttons[1]);
    }

    bool ShouldAsk ()
    {
        _numberOfTimesTried++;
        SaveReviewDatas (_appVersion);

        // Equality rather than >= means the count keeps rising past the threshold without asking
        // again until it is reset. With a threshold of 10, calls 1–9 return false, call 10 returns
        // true, and later calls return false.
        return _numberOfTimesTried == askAfterNumberOfTimes;
    }

    void SaveReviewDatas (string appVersion)
    {
        // Only the current version's counter is written, replacing any entry saved under an
        // earlier version.
        var serializeRoot = new SerializeItem("reviewDatas", null, "1.0");
        serializeRoot.AddItem ("_neverAskAgain", _neverAskAgain);
        serializeRoot.AddItem (SerializeReviewData (appVersion, _numberOfTimesTried));
        PlayerPrefs.SetString ("reviewDatas", serializeRoot.Serialize ());
        PlayerPrefs.Save ();
    }

    void LoadStoredReviewsData(string appVersion)
    {
        // An absent key yields null, so the flag and counter keep their defaults of false and
        // zero.
        string serializeRootString = PlayerPrefs.GetString ("reviewDatas", null);

        if (serializeRootString != null &&
                serializeRootString != string.Empty)
        {
            var serializeRoot = SerializeItem.Deserialize (serializeRootString);
            _neverAskAgain = serializeRoot.GetItemBoolValue("_neverAskAgain", false);
                
            // Every child item is tried. Only one whose version matches the current one sets the
            // counter, so a new app version starts counting from zero.
            foreach (var item in serializeRoot.Items)
            {
                DeserializeAndMergeSetReviewData (item, appVersion);
            }
        }
    }

    bool DeserializeAndMergeSetReviewData (SerializeItem serializedItem, string targetAppVersion)
    {
        if (serializedItem != null)
        {
            // The -1 and "-1.0f" defaults mark a missing value and cause the entry to be ignored.
            var numberOfTimesTried = serializedItem.GetItemIntValue ("numberOfTimesTried", -1);
            var appVersion = serializedItem.GetItemStringValue ("appVersion", "-1.0f");

            if (numberOfTimesTried != -1 &&
                appVersion != "-1.0f" &&
                appVersion == targetAppVersion)
            {
                _numberOfTimesTried = numberOfTimesTried;
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

	SerializeItem SerializeReviewData (string appVersion, int numberOfTimesTried)
    {
        var serializeItem = new SerializeItem("reviewData");
        serializeItem.AddItem ("appVersion", appVersion);
        serializeItem.AddItem ("numberOfTimesTried", numberOfTimesTried);
        return serializeItem;
    }

	public static int iOSVersion
	{
		get
		{
			int result = -1;
			// Strips the prefix and parses the part before the first dot, so "iPhone OS X.Y" gives
			// X. TryParse sets result to 0 when that part is not a number, replacing the -1 start
			// value.
			string osString = SystemInfo.operatingSystem.Replace("iPhone OS ",string.Empty);
			int.TryParse(osString.Split('.')[0],out result);
			return result;
		}
	}
}
