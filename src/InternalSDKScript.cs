using UnityEngine;

/// <summary>
/// Forwards the SDK's internal services (test mode, toasts, alerts, exception records, links and
/// purchases) to the native adapter on Android and iOS only; elsewhere the calls are dropped.
/// </summary>
public class InternalSDKScript
{
	static bool OnDevice
	{
		get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	public void SetGameObjectName(string gameObjectName)
	{
		if (OnDevice) TALTANORInternalAdapter.getInstance().setGameObjName(gameObjectName);
	}

	/// <summary>Off device it returns false.</summary>
	public bool isTestMode()
	{
		return OnDevice && TALTANORInternalAdapter.getInstance().isTestMode();
	}

	public void makeToast(string message)
	{
		if (OnDevice) TALTANORInternalAdapter.getInstance().makeToast(message);
	}

	public void RecordCustomException(string type, string message, string stackTrace)
	{
		if (OnDevice) TALTANORInternalAdapter.getInstance().recordCustomException(type, message, stackTrace);
	}

	public void openUrlInApp(string url)
	{
		if (OnDevice) TALTANORInternalAdapter.getInstance().openUrlInApp(url);
	}

	public void popAlertDialog(string message)
	{
		if (OnDevice) TALTANORInternalAdapter.getInstance().popAlertDialog(message);
	}

	public void Subscribe(string iapId, SkuType type)
	{
		if (OnDevice) TALTANORInternalAdapter.getInstance().subscribe(iapId, type);
	}

	public void RestoreAllPurchases()
	{
		if (OnDevice) TALTANORInternalAdapter.getInstance().restoreAllPurchases();
	}

	public void UpdateSubscriptionInfo(string iapIdPrefix)
	{
		if (OnDevice) TALTANORInternalAdapter.getInstance().updateSubscriptionInfo(iapIdPrefix);
	}
}
