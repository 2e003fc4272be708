// Stand-in for the China Mobile billing plugin: CmBillingAndroid (every purchase answers NOT PAID).
using UnityEngine;

public class CmBillingAndroid
{
    public static readonly CmBillingAndroid Instance = new CmBillingAndroid();

    /// <summary>Test hook only: when a test sets it, DoBilling answers paid. Nothing else turns it on.</summary>
    public static bool AnswerPaidForTest;

    public void InitializeApp()
    {
    }

    /// <summary>
    /// Answers at once by SendMessage(method, "&lt;billingIndex&gt;|&lt;code&gt;") to the object named objectName:
    /// code "0" (not paid), or "1" (paid) only under AnswerPaidForTest.
    /// </summary>
    public void DoBilling(bool isUseSms, bool isRepeated, string billingIndex, string cpParam, string objectName, string method)
    {
        string answer = billingIndex + "|" + (AnswerPaidForTest ? "1" : "0");
        GameObject target = GameObject.Find(objectName);
        if (target == null)
        {
            Debug.LogWarning("CmBillingAndroid: no object " + objectName + " for the billing answer");
            return;
        }
        target.SendMessage(method, answer);
    }

    /// <summary>The SDK's sound setting: on.</summary>
    public bool IsMusicEnabled()
    {
        return true;
    }

    /// <summary>The SDK's "more games" page: one log line.</summary>
    public void ShowMoreGames()
    {
        Debug.Log("CmBillingAndroid.ShowMoreGames");
    }

    /// <summary>The exit dialog needs a player's answer that never comes: one log line, nothing else.</summary>
    public void ExitWithUI()
    {
        Debug.Log("CmBillingAndroid.ExitWithUI");
    }
}
