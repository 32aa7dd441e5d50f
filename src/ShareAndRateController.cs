/*
 * Lets the player share a screenshot with their score through Android's share sheet, or open the
 * game's store page to rate it. The share button starts a coroutine that waits for the frame to
 * finish rendering, reads the screen into a PNG and writes it under persistent storage. It then
 * starts a second coroutine that builds an ACTION_SEND intent with that file and a score message,
 * and shows the chooser through Unity's current activity. Both public handlers play the click
 * sound from the base class's sound manager.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ShareAndRateController : ManagerBase {

    public void OnAndroidTakeScreenShotAndShare() {
        // The capture runs as a coroutine because it must wait for the end of the frame, but the
        // click sound plays right away.
        StartCoroutine(takeScreenshotAndSave());
        soundManager.playButtonClickSound();
    }

    /// <summary>
    ///     captures a screenshot, saves it and starts sharing the saved file
    /// </summary>
    private IEnumerator takeScreenshotAndSave() {
        var path = string.Empty;
        // ReadPixels copies what is currently rendered, so it has to run after the frame is drawn
        // or the image may be incomplete.
        yield return new WaitForEndOfFrame();
        var screenImage = new Texture2D(Screen.width, Screen.height);
        screenImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenImage.Apply();
        var imageBytes = screenImage.EncodeToPNG();
        Destroy(screenImage);

        Directory.CreateDirectory(Application.persistentDataPath + "/shareScreenshot");
        // The file name is fixed, so each share overwrites the previous capture.
        path = Application.persistentDataPath + "/shareScreenshot/capture.png";
        File.WriteAllBytes(path, imageBytes);
        StartCoroutine(shareScreenshot(path));
    }

    private IEnumerator shareScreenshot(string destination) {
        var subject = "Share";
        // The score is read when the share happens. If no GameController object exists, Find
        // returns null and the GetComponent call throws.
        var textToShare = "I scored " + GameObject.Find("GameController").GetComponent<gameScript>().score +
                          " points in #StackToTheSky \n" +
                          "https://play.google.com/store/apps/details?id=com.lorlerel.stacktothesky";
        var intentClass = new AndroidJavaClass("android.content.Intent");
        var intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        var uriClass = new AndroidJavaClass("android.net.Uri");
        var uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), textToShare);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"),
            subject);
        intentObject.Call<AndroidJavaObject>("setType", "image/png");
        var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        var jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
        currentActivity.Call("startActivity", jChooser);

        yield return null;
    }


    public void RateUs() {
        soundManager.playButtonClickSound();
        Application.OpenURL("market://details?id=com.lorlerel.stacktothesky");
    }
}
