/*
 * Forwards analytics calls (sessions, events, screen views, sub-app name, user properties and
 * debug mode) to the TALTANORAnalyticsAdapter singleton, but only on Android or iOS. Off device
 * every method drops its call, except GetDebugMode, which returns a fixed value. Nothing is stored
 * here; order and session handling are left to the adapter.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsSDKScript
{
	/// <summary>
	/// The types value is passed through unchanged; which sessions it starts is decided by the
	/// adapter.
	/// </summary>
	public void StartSession(int types)
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			TALTANORAnalyticsAdapter.getInstance().startSession(types);
		}
	}

	public void StartAllSessions()
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			TALTANORAnalyticsAdapter.getInstance().startAllSession();
		}
	}

	public void EndSession()
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			TALTANORAnalyticsAdapter.getInstance().endSession();
		}
	}
	
	/// <summary>
	/// Two-string form: only an action and a label are sent, with no category or value.
	/// </summary>
	public void SendEvent(string action,string label)
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			TALTANORAnalyticsAdapter.getInstance().sendEvent(action,label);
		}
	}
	
	/// <summary>
	/// Full form: adds a category and a numeric value to the action and label.
	/// </summary>
	public void SendEvent(string category,string action,string label,long value)
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			TALTANORAnalyticsAdapter.getInstance().sendEvent(category,action,label,value);
		}
	}
	
	public void SendScreenEvent(string screenName)
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			TALTANORAnalyticsAdapter.getInstance().sendScreen(screenName);
		}
	}

	/// <summary>
	/// Map form: goes to sendEventByMap, so each key and value of data becomes a separate event
	/// parameter on the native side.
	/// </summary>
	public void SendEvent(string eventName, Dictionary<string, string> data)
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			TALTANORAnalyticsAdapter.getInstance().sendEventByMap(eventName, data);
		}
	}

	/// <summary>
	/// Passes the given name straight to the adapter; nothing is checked or stored here.
	/// </summary>
	public void SendSubAppName(string name)
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			TALTANORAnalyticsAdapter.getInstance().sendSubAppName(name);
		}
	}
	
	public void SetDebugMode(bool bIsDebug)
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			TALTANORAnalyticsAdapter.getInstance().setDebugMode(bIsDebug);
		}
	}
	
	/// <summary>
	/// Off device this returns true, so editor code that branches on debug mode takes the debug
	/// path.
	/// </summary>
	public bool GetDebugMode()
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return TALTANORAnalyticsAdapter.getInstance().getDebugMode();
		}
		return true;
	}

	/// <summary>
	/// Key and value are forwarded unchanged. As with every setter here, nothing happens off
	/// device.
	/// </summary>
	public void SetUserProperty(string key,string value)
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			TALTANORAnalyticsAdapter.getInstance().setUserProperty(key,value);
		}
	}
}
