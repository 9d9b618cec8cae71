// Stand-in for the Etcetera Android plugin of native dialogs: a toast or an alert is printed
// to the console, the device's screen; the start presses an alert's button by its label.
using System;

public static class EtceteraAndroid
{
	static string[] alertButtons;

	public static void showToast(string text, bool longDuration)
	{
		Console.WriteLine("[toast] " + text);
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		alertButtons = new[] { positiveButton, negativeButton };
		Console.WriteLine("[alert] " + title + ": " + message + " [" + positiveButton + "] [" + negativeButton + "]");
	}

	/// <summary>The device presses the button with this label on the open alert; false if there is none.</summary>
	public static bool PressAlertButton(string label)
	{
		if (alertButtons == null || Array.IndexOf(alertButtons, label) < 0)
			return false;
		alertButtons = null;
		EtceteraAndroidManager.RaiseAlertButtonClicked(label);
		return true;
	}

}

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;

	internal static void RaiseAlertButtonClicked(string label)
	{
		if (alertButtonClickedEvent != null)
			alertButtonClickedEvent(label);
	}
}
