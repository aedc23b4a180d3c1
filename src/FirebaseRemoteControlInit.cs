/*
 * Sets Remote Config defaults and fetches remote values once the Firebase dependencies are
 * confirmed. It follows the same check-or-fix path as the analytics setup, but only after a 0.2
 * second wait. InitializeFirebase sets the defaults and then starts the fetch. FetchComplete
 * activates the fetched values and raises FetchCompleteSuccess only when the last fetch status is
 * Success. Every other outcome is at most logged, and only when debug is set.
 */
using System.Collections;
using System.Collections.Generic;
using Firebase.RemoteConfig;
using UnityEngine;

public class FirebaseRemoteControlInit : MonoBehaviour
{
    Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;
    public bool debug;
    /// <summary>
    /// Raised only for a fetch whose LastFetchStatus is Success; failed, pending or cancelled
    /// fetches never raise it.
    /// </summary>
    public event System.Action FetchCompleteSuccess;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Initialize());
    }

    private IEnumerator Initialize()
    {
        // Waits 0.2 seconds of game time before checking dependencies, so the fetch never starts
        // on the first frame.
        yield return new WaitForSeconds(.2f);
        dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
        if (dependencyStatus != Firebase.DependencyStatus.Available)
        {
            // Runs when the fix task ends, possibly after the coroutine has already finished; if
            // the dependencies are still missing, nothing is fetched.
            Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
                dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    InitializeFirebase();
                }
                else
                {
                    if(debug)
                    {
                        Debug.LogError(
                      "Could not resolve all Firebase dependencies: " + dependencyStatus);
                    }
                }
            });
        }
        else
        {
            InitializeFirebase();
        }

        yield return null;
    }

    private void FetchData()
    {
        // FetchComplete is chained as the continuation whatever the task's outcome, so it also
        // runs for cancelled and faulted fetches.
        FirebaseRemoteConfig.FetchAsync().ContinueWith(FetchComplete);
    }

    /// <summary>
    /// This runs as a task continuation, so FetchCompleteSuccess handlers may run off the main
    /// thread; they run after ActivateFetched below, so they read the fetched values.
    /// </summary>
    private void FetchComplete(System.Threading.Tasks.Task fetchTask)
    {
        // These three branches only log. What happens next is decided by LastFetchStatus below,
        // not by the task state.
        if (fetchTask.IsCanceled)
        {
            if(debug)
            {
                Debug.Log("Fetch canceled.");
            }
        }
        else if (fetchTask.IsFaulted)
        {
            if(debug)
            {
                Debug.Log("Fetch encountered an error.");
            }
        }
        else if (fetchTask.IsCompleted)
        {
            if(debug)
            {
                Debug.Log("Fetch completed successfully!");
            }
        }

        var info = FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                FirebaseRemoteConfig.ActivateFetched();
                if(FetchCompleteSuccess != null)
                {
                    FetchCompleteSuccess();
                }
                if (debug)
                {
                    Debug.Log(string.Format("Remote data loaded and ready (last fetch time {0}).",
                                           info.FetchTime));
                }

                break;
            case LastFetchStatus.Failure:
                // Failure reasons other than Error and Throttled match no case, so they are
                // neither handled nor logged.
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        if(debug)
                        {
                             Debug.Log("Fetch failed for unknown reason");
                        }

                        break;

                    case FetchFailureReason.Throttled:
                        if(debug)
                        {
                            Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        }
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                if(debug)
                {
                    Debug.Log("Latest Fetch call still pending.");
                }
                break;
        }
    }

    private void InitializeFirebase()
    {
        // Until a successful fetch is activated, ad_frequency reads as 50 and both ad delays read
        // as 0.
        System.Collections.Generic.Dictionary<string, object> defaults = new System.Collections.Generic.Dictionary<string, object>();

        defaults.Add("ad_frequency", 50);
        defaults.Add("adsDelayFirstStart", 0);
        defaults.Add("adsDelay", 0);

        FirebaseRemoteConfig.SetDefaults(defaults);
        // The fetch starts once the dependencies are available and the defaults are set.
        FetchData();
    }
}
