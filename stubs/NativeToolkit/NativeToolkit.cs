// Stand-in for NativeToolkit (Native Toolkit plugin): the native rate-app dialog; it records each dialog asked for and waits until the player (a test or the host) presses one of its buttons.
using System;
using System.Collections.Generic;

public static class NativeToolkit
{
	/// <summary>
	/// The dialogs asked for: "title|message|positive|neutral|negative".
	/// </summary>
	public static List<string> asked = new List<string>();

	static string[] s_buttons;
	static Action<string> s_callback;

	public static void RateApp(string title, string message, string positiveBtnText, string neutralBtnText, string negativeBtnText, string appleId, Action<string> callback)
	{
		asked.Add(title + "|" + message + "|" + positiveBtnText + "|" + neutralBtnText + "|" + negativeBtnText);
		s_buttons = new[] { negativeBtnText, neutralBtnText, positiveBtnText };
		s_callback = callback;
	}

	/// <summary>
	/// The player presses the button with this text; the dialog closes and reports the button as
	/// "2" (positive), "1" (neutral) or "0" (negative). False when no such button shows.
	/// </summary>
	public static bool Press(string buttonText)
	{
		int index = s_callback != null ? Array.IndexOf(s_buttons, buttonText) : -1;
		if (index < 0) return false;
		Action<string> callback = s_callback;
		s_callback = null;
		callback(index.ToString());
		return true;
	}
}
