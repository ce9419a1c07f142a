// Stand-in for the SkaterGoliath analytics SDK: each event is written to the log instead of being sent.
using UnityEngine;

public class SkaterGoliath
{
	private static SkaterGoliath instance;

	public static SkaterGoliath Instance
	{
		get
		{
			if (instance == null)
				instance = new SkaterGoliath();
			return instance;
		}
	}

	/// <summary>
	/// currencyType 0 is coins, 1 is gems.
	/// </summary>
	public void SendVirtualCurrencyPurchase(int currencyType, float amount, string itemId, string itemType)
	{
		Debug.Log("SkaterGoliath SendVirtualCurrencyPurchase currencyType=" + currencyType + " amount=" + amount + " itemId=" + itemId + " itemType=" + itemType);
	}

	public void SendPrivacyPolicyConsent(string action, string element, string context)
	{
		Debug.Log("SkaterGoliath SendPrivacyPolicyConsent action=" + action + " element=" + element + " context=" + context);
	}

	public void SendMatch()
	{
		Debug.Log("SkaterGoliath SendMatch");
	}
}
