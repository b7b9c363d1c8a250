/*
 * In dev builds, turns every logged exception, error or assert into an on-screen crash panel made
 * from the "BSOD" resource, showing the platform, message and stack. The panel's Button closes it,
 * and its ShareButton sends the report through NativeShare with the team file attached, plus the
 * replay file during gameplay. Instance is set in Awake because the screenshot path needs a
 * MonoBehaviour to run its waiting coroutine.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class CrashHandler : MonoBehaviour
{
	public static CrashHandler Instance;

    /// <summary>
    /// Guards the log subscription, so repeated Awake or direct calls add HandleException only
    /// once.
    /// </summary>
    private static bool sExceptionHandlingSetup;


	private void Awake()
	{
		Instance = this;
		SetupExceptionHandling();
	}


    public static void SetupExceptionHandling()
    {
        if (BuildConfig.IsDev && !sExceptionHandlingSetup)
        {
            sExceptionHandlingSetup = true;
            Application.logMessageReceived += HandleException;
        }
    }


    private static void HandleException(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error || type == LogType.Assert)
        {
            ReportCrash(condition, stackTrace);
        }
    }


    internal static void ReportCrash(string message, string stack)
    {
        StringBuilder errorMessage = new StringBuilder();
        errorMessage.AppendLine("C# Error " + Application.platform);
        errorMessage.AppendLine();
        errorMessage.AppendLine(message);
        errorMessage.AppendLine(stack);

		// Without the "BSOD" resource the report is built but nothing is shown.
		GameObject bsodPrefab = Resources.Load<GameObject>("BSOD");
		if (bsodPrefab != null)
		{
			GameObject bsod = GameObject.Instantiate(bsodPrefab);
			TextMeshProUGUI text = UnityInterface.FindChild<TextMeshProUGUI>(bsod, "Text");
			text?.SetText(errorMessage);

			Button button = UnityInterface.FindChild<Button>(bsod, "Button");
			button.onClick.AddListener(() => Destroy(bsod));

			Button shareButton = UnityInterface.FindChild<Button>(bsod, "ShareButton");
			// The lambda captures errorMessage and turns it into a string only when share is
			// pressed.
			shareButton.onClick.AddListener(() => ShareCrash(errorMessage.ToString()));
		}
    }


	/// <summary>
	/// Deletes any old screenshot first, because the coroutine treats the file's appearance as the
	/// sign that capture finished; if any step throws, it shares at once without waiting.
	/// </summary>
	private static void StartShareCrash(string text)
	{
		// Capture premade screenshot with correct resolution
		try
		{
			string screenshot_path = Path.Combine(Application.persistentDataPath, "screenshot.png");
			if (File.Exists(screenshot_path))
				File.Delete(screenshot_path);
			
			ScreenCapture.CaptureScreenshot(screenshot_path);
			CrashHandler.Instance.StartCoroutine(WaitForScreenShot_ThenShare(text));
		}
		catch (Exception)
		{
			ShareCrash(text);
		}
	}


    private static void ShareCrash(string text)
    {
		NativeShare nativeShare = new NativeShare();
        nativeShare.SetTitle("CQ C# Error");
        nativeShare.SetSubject("CQ C# Crash");
        nativeShare.SetText(text);

        // Attach Replay file
        if (BoardLogic.Instance.IsInGameplay())
        {
            string replayPath = Utils.GetJSONDocFullPath("replay.json");
            nativeShare.AddFile(replayPath);
        }

        // Attach Team Configuration file
        string teamDoc = Utils.GetJSONDocFullPath("team.json");
        nativeShare.AddFile(teamDoc);

        nativeShare.Share();
    }


    private static IEnumerator WaitForScreenShot_ThenShare(string text)
    {
        string screenshot_path = Path.Combine(Application.persistentDataPath, "screenshot.png");

        // Polls once per frame, with no time limit, until the capture has written the file.
        while (!File.Exists(screenshot_path))
        {
            yield return null;
        }

        CrashHandler.ShareCrash(text);
    }
}
