/*
 * At start, checks Firebase dependencies asynchronously. On success it takes the default app, and
 * otherwise it logs the status it received.
 */
using UnityEngine;
using Firebase;
using Firebase.Analytics;
public class CrashlyticsInit : MonoBehaviour
{
    void Start()
    {
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
            // The continuation reads the task result directly.
            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available) {
                Firebase.FirebaseApp app = Firebase.FirebaseApp.DefaultInstance;
            } else {
                UnityEngine.Debug.LogError(System.String.Format(
                    "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                // Firebase Unity SDK is not safe to use here.
            }
        });
    }
}
