/*
 * Enables Firebase Analytics collection and sets the sign-up method user property once the
 * Firebase dependencies check out. Start runs a coroutine that checks the dependencies. If they
 * are available, it initializes at once. Otherwise it asks Firebase to fix them and checks again
 * in the task continuation. Failures are logged only when debug is set.
 */
using System.Collections;

using Firebase.Analytics;

using UnityEngine;

public class FirebaseAnalyticsInit : MonoBehaviour
{
    Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;
    public bool debug;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Initialize());
    }
    private IEnumerator Initialize()
    {
        dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
        if (dependencyStatus != Firebase.DependencyStatus.Available)
        {
            // The coroutine does not wait for this continuation, so initialization can happen
            // after the coroutine has already ended.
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
    private void InitializeFirebase()
    {
        if (debug)
        {
            Debug.Log("Enabling data collection.");
        }

        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

        if (debug)
        {
            Debug.Log("Set user properties.");
        }

        FirebaseAnalytics.SetUserProperty(FirebaseAnalytics.UserPropertySignUpMethod, "Google");
    }
}
