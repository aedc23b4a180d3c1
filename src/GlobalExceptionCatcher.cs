/*
 * Declares a handler with the condition, stack trace and log type parameters of Unity's
 * log-message callback.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class GlobalExceptionCatcher : MonoBehaviour
{
    void OnEnable()
    {
    }

    private void HandleException(string condition, string stackTrace, LogType type)
    {
    }
}
