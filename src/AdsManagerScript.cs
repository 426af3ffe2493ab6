/*
 * Wraps the native ads adapter singleton for Unity code. Each method forwards its call to
 * TALTANORAdsUnityAdapter, or to TALTANORInternalAdapter for the subscription check, but only when
 * running on Android or iOS. On any other platform, such as the editor, a call does nothing or
 * returns a fixed fallback value. No state is kept here, so the methods can be called in any
 * order.
 */
using UnityEngine;

public class AdsManagerScript
{
	/// <summary>
	/// Tells the native side which Unity GameObject name to use. Off device the call is dropped.
	/// </summary>
	public void SetGameObjectName(string gameObjectName)
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			TALTANORAdsUnityAdapter.getInstance().setGameObjName(gameObjectName);
		}
	}

    /// <summary>
    /// On device this returns the adapter's answer. In the editor and on other platforms it returns
    /// false, so callers treat the ad as not shown.
    /// </summary>
    public bool ShowAd(int adType)
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return TALTANORAdsUnityAdapter.getInstance().showAd(adType);
		}
		return false;
	}
	
    public void RemoveAd(int adType)
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			TALTANORAdsUnityAdapter.getInstance().removeAd(adType);
		}
	}

	/// <summary>
	/// Both arguments are passed through unchanged; the native adapter decides what each number
	/// means.
	/// </summary>
	public void SetPosition(int adType, int positionType)
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			TALTANORAdsUnityAdapter.getInstance().setPosition(adType,positionType);
		}
	}
	
	/// <summary>
	/// Queries the adapter with the fixed ad type 2720. Off device it returns a zero size, so
	/// layout code sees no banner space.
	/// </summary>
	public Vector2 GetBannerSize()
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return TALTANORAdsUnityAdapter.getInstance().getBannerSize(2720);
		}
		return new Vector2(0,0);
	}
	
	public void UnityIsReady()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
	}

    public bool CanShowAdOnResume()
    {
        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return true;
        }
        return true;
    }

    /// <summary>
    /// On device the page is allowed unless the internal adapter's remote flag disables the page at
    /// this index. Off device it is always allowed.
    /// </summary>
    public bool CanShowSubscripionPage(int index)
    {
        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
			if(TALTANORInternalAdapter.getInstance().isRemoteDisableSubscription(index))
			{
				return false;
			}
			return true;
        }
        return true;
    }


    /// <summary>
    /// Starting and stopping ad requests are both forwarded only on Android or iOS. Off device they
    /// are no-ops, so they can be called in the editor without effect.
    /// </summary>
    public void StartAdsRequests()
    {
        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            TALTANORAdsUnityAdapter.getInstance().StartAdsRequests();
        }
    }

    public void StopAdsRequests()
    {
        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            TALTANORAdsUnityAdapter.getInstance().StopAdsRequests();
        }
    }
}
