// Stand-in for Prime31's Etcetera Android plug-in (EtceteraAndroid, EtceteraAndroidManager): native dialogs are recorded, and a test answers an alert.
using System;
using System.Collections.Generic;

public static class EtceteraAndroid
{
	public static void showAlert(string title, string message, string positiveButton)
	{
		P31Runner.Current.alerts.Add(new string[] { title, message, positiveButton });
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		P31Runner.Current.alerts.Add(new string[] { title, message, positiveButton, negativeButton });
	}

	public static void showProgressDialog(string title, string message)
	{
		P31Runner.Current.progressDialog = new string[] { title, message };
	}

	public static void hideProgressDialog()
	{
		P31Runner.Current.progressDialog = null;
	}

	/// <summary>Test-only: every alert shown so far, as { title, message, buttons... }.</summary>
	public static List<string[]> TestAlerts
	{
		get { return P31Runner.Current.alerts; }
	}

	/// <summary>Test-only: the progress dialog on screen as { title, message }, or null.</summary>
	public static string[] TestProgressDialog
	{
		get { return P31Runner.Current.progressDialog; }
	}

	/// <summary>Test-only: the user presses the alert button with this text.</summary>
	public static void TestPressAlertButton(string button)
	{
		EtceteraAndroidManager.RaiseAlertButtonClicked(button);
	}
}

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;

	internal static void RaiseAlertButtonClicked(string button) { alertButtonClickedEvent?.Invoke(button); }
}
