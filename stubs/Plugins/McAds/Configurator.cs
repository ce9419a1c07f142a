// Stand-in for the Mc.Ads SDK's Configurator: keeps the user's GDPR ad consent.
namespace Mc.Ads
{
	public static class Configurator
	{
		public static bool userConsentGDPR;

		public static void SetUserConsentGDPR(bool consent)
		{
			userConsentGDPR = consent;
		}
	}
}
