/*
 * Sends game events to DevToDev analytics through a singleton. Level starts and their win or lose
 * outcomes are each reported twice: as named custom events carrying chapter and level, and as a
 * progression event. The progression name is built from the same chapter and level, so a start
 * pairs with its end only when both calls pass equal numbers. Button clicks and purchases are
 * single calls.
 */
using DevToDev;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using VoxelBusters.DesignPatterns;
public class DevToDevAnalytics : SingletonPattern<DevToDevAnalytics>
{
    public void SendUserSessions(int sessions)
    {
        // Stores the saved session count from SaveManager as the user's "Sessions" property.
        DevToDev.Analytics.ActiveUser.SetUserData("Sessions", SaveManager.Instance.SessionsCount);
    }
    public void PurchaseSuccess(string paymentId, float inAppPrice, string inAppName, string inAppCurrencyISOCode)
    {
        // Records a real-money payment with its id, price, item name and currency code.
        DevToDev.Analytics.RealPayment(paymentId, inAppPrice, inAppName, inAppCurrencyISOCode);
    }
    public void StartLevel(int chapter, int level)
    {
        CustomEventParams cep = new CustomEventParams();
        cep.AddParam("Chapter", chapter);
        cep.AddParam("Level", level);
        DevToDev.Analytics.CustomEvent("Level_Start", cep);

        LocationEventParams lep = new LocationEventParams();
        // Example: chapter 2, level 5 opens the progression "Chapter 2 Level 5", and LevelWin or
        // LevelLose must close that same name.
        Analytics.StartProgressionEvent($"Chapter {chapter} Level {level}", lep);
    }
    public void LevelWin(int chapter, int level, int duration, int ticks, int undo, int stars)
    {
        CustomEventParams cep = new CustomEventParams();
        cep.AddParam("Chapter", chapter);
        cep.AddParam("Level", level);
        DevToDev.Analytics.CustomEvent("Level_Win", cep);

        LocationEventParams lep = new LocationEventParams();
        lep.SetSuccessfulCompletion(true);
        lep.SetDuration(duration);

        // Ticks and undo counts are reported as spent, and stars as earned, for the progression.
        Dictionary<string, int> spent = new Dictionary<string, int>();
        spent["Ticks"] = ticks;
        spent["Undo"] = undo;
        lep.SetSpent(spent);

        Dictionary<string, int> earned = new Dictionary<string, int>();
        earned["Stars"] = stars;
        lep.SetEarned(earned);
        Analytics.EndProgressionEvent($"Chapter {chapter} Level {level}", lep);
    }
    public void LevelLose(int chapter, int level, int duration, int undo, int stepsToWin)
    {
        CustomEventParams cep = new CustomEventParams();
        cep.AddParam("Chapter", chapter);
        cep.AddParam("Level", level);
        // Lose events also carry the stepsToWin value.
        cep.AddParam("Steps_to_Win", stepsToWin);
        DevToDev.Analytics.CustomEvent("Level_Lose", cep);

        LocationEventParams lep = new LocationEventParams();
        // A loss ends the progression as unsuccessful and reports only undo as spent.
        lep.SetSuccessfulCompletion(false);
        lep.SetDuration(duration);
        Dictionary<string, int> spent = new Dictionary<string, int>();
        spent["Undo"] = undo;
        lep.SetSpent(spent);
        Analytics.EndProgressionEvent($"Chapter {chapter} Level {level}", lep);
    }

    public void ClickLevelButton(int chapter, int level)
    {
        CustomEventParams cep = new CustomEventParams();
        cep.AddParam("Chapter", chapter);
        cep.AddParam("Level", level);
        DevToDev.Analytics.CustomEvent("Click_Level_Button", cep);
    }
    public void ClickContinueButton(int chapter, int level)
    {
        CustomEventParams cep = new CustomEventParams();
        cep.AddParam("Chapter", chapter);
        cep.AddParam("Level", level);
        DevToDev.Analytics.CustomEvent("Click_Continue_Button", cep);
    }
    public void ClickRestartButton(int chapter, int level, int stars)
    {
        CustomEventParams cep = new CustomEventParams();
        cep.AddParam("Chapter", chapter);
        cep.AddParam("Level", level);
        // Restart clicks also record the stars value.
        cep.AddParam("Stars", stars);
        DevToDev.Analytics.CustomEvent("Click_Restart_Button", cep);
    }
    public void ClickBackButton(int chapter, int level)
    {
        CustomEventParams cep = new CustomEventParams();
        cep.AddParam("Chapter", chapter);
        cep.AddParam("Level", level);
        DevToDev.Analytics.CustomEvent("Click_Back_Button", cep);
    }
}
