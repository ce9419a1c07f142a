// Stand-in for the publisher's CompanyInfo SDK: each page opens its (placeholder) address with Application.OpenURL.
using UnityEngine;

namespace Mit_McServices.CompanyInfo
{
	public class CompanyInfoManager
	{
		public const string privacyPolicyUrl = "https://example.com/privacy-policy";
		public const string moreGamesUrl = "https://example.com/more-games";
		public const string customerSupportUrl = "https://example.com/support";
		public const string termsAndConditionsUrl = "https://example.com/terms";

		private static CompanyInfoManager instance;

		public static CompanyInfoManager Instance
		{
			get
			{
				if (instance == null)
					instance = new CompanyInfoManager();
				return instance;
			}
		}

		public void DisplayPrivacyPolicy()
		{
			Application.OpenURL(privacyPolicyUrl);
		}

		public void DisplayMoreGamesPage()
		{
			Application.OpenURL(moreGamesUrl);
		}

		public void DisplayCustomerSupportPage()
		{
			Application.OpenURL(customerSupportUrl);
		}

		public void DisplayTermsAndConditions()
		{
			Application.OpenURL(termsAndConditionsUrl);
		}
	}
}
