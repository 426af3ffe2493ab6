using UnityEngine;

namespace LuaFramework
{
    public static class Util
    {
        /// <summary>Tells the native ads adapter on Android and iOS.</summary>
        public static void SendCanShowInterstitialAd(bool canShow)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                TALTANORAdsUnityAdapter.getInstance().setCanShowInterstitialAd(canShow);
            }
        }
    }
}
