// Stand-in for the Android Native plugin's Google Play services availability check: the services are there.
using System;
using SA.Foundation.Templates;

namespace SA.Android.GMS.Common
{
	public static class AN_ConnectionResult
	{
		public const int SUCCESS = 0;
	}

	public static class AN_GoogleApiAvailability
	{
		public static int IsGooglePlayServicesAvailable()
		{
			return AN_ConnectionResult.SUCCESS;
		}

		public static void MakeGooglePlayServicesAvailable(Action<SA_Result> callback)
		{
			callback(new SA_Result());
		}
	}
}
