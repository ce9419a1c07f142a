/*
 * Records the player's ad-consent choice from UI buttons. Agree sets the shared GameState consent
 * flag to 1 and decline sets it to 0, and each click, including opening the privacy policy, is
 * reported through SkaterGoliath. Either choice then refreshes the settings screen's GDPR display
 * so it matches the new flag.
 */
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;
using CodeStage.AntiCheat.ObscuredTypes;

using SA.Android.GMS.Common;

using SA.Android.GMS.Games;
using SA.Android.GMS.Games.MultiPlayer;
using SA.Android.GMS.Games.RealTime;
using SA.Android.GMS.Games.TurnBased;
using SA.Foundation.Templates;

public class UIGDPR : MonoBehaviour 
{
    /// <summary>
    /// Passed unchanged as the third argument of every consent report sent from this component.
    /// </summary>
    public string context = string.Empty;

    public void PrivacyPolicy()
    {
        Mit_McServices.CompanyInfo.CompanyInfoManager.Instance.DisplayPrivacyPolicy();
        SkaterGoliath.Instance.SendPrivacyPolicyConsent("click", "privacy_policy", context);
    }

    public void ButtonGDPRAgree()
    {
        GameState.Instance.userConsent = 1;
        SkaterGoliath.Instance.SendPrivacyPolicyConsent("click", "gave_ad_permission", context);

        GameState.Instance.gameUI.UISettings.GetComponent<UISettings>().RefreshGDPR();
    }

    public void ButtonGDPRDecline()
    {
        GameState.Instance.userConsent = 0;
        SkaterGoliath.Instance.SendPrivacyPolicyConsent("click", "denied_ad_permission", context);

        GameState.Instance.gameUI.UISettings.GetComponent<UISettings>().RefreshGDPR();
    }

}
