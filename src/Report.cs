/*
 * Forwards exceptions from Unity's log and unhandled AppDomain exceptions to the platform SDK;
 * other log types are ignored. In test mode message and trace appear as a toast; otherwise an
 * "exception" analytics event carries the trace and a custom exception is recorded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Report : MonoBehaviour {

    private bool _isTest = false;
    private Dictionary<string, string> _info = new Dictionary<string, string>();

    void Start () {
        Application.logMessageReceived += HandleLog;
        AppDomain.CurrentDomain.UnhandledException += HandleException;       
        _isTest = PluginManager.Instance.internalSDk.isTestMode();
    }

    private void HandleException(object sender, UnhandledExceptionEventArgs eArgs) {          
        Exception exception = (Exception)eArgs.ExceptionObject;
        HandleLog(exception.Message, exception.StackTrace.ToString(), LogType.Exception);
    }

    void HandleLog(string logString, string stackTrace, LogType type) {
        if (type == LogType.Exception) {
            if (_isTest) {
                PluginManager.Instance.internalSDk.makeToast(logString + "\n" + stackTrace);
            } else {
                _info.Clear();
                // Only the first 99 characters go into the event; a shorter trace is sent whole.
                // _info is reused, hence the Clear.
                _info.Add("stackTrace", stackTrace.Substring(0, Math.Min(99, stackTrace.Length)));
                PluginManager.Instance.analyticsPlugin.SendEvent("exception", _info);
                string[] parts = this.getMessageParts(logString);
                PluginManager.Instance.internalSDk.RecordCustomException(parts[0], parts[1], stackTrace);
            }
        }
    }

    /// <summary>
    /// Splits at the first colon: "NullReferenceException: Object reference" yields type and
    /// message; text without a colon becomes "Exception" plus the whole message.
    /// </summary>
    private string[] getMessageParts(string message) {
        string[] parts = message.Split(new char[] {
            ':'
        }, 2);
        for (int i = 0; i < parts.Length; i++) {
            parts[i] = parts[i].Trim();
        }
        if (parts.Length == 2) {
            return parts;
        }
        return new string[]
        {
            "Exception",
            message
        };
    }
}
