// Stand-in for the Tapjoy SDK's Android API binding: installing it only logs, once.
using UnityEngine;

namespace TapjoyUnity.Internal
{
	public static class ApiBindingAndroid
	{
		static bool installed;

		public static void Install()
		{
			if (installed)
				return;
			installed = true;
			Debug.Log("Tapjoy ApiBindingAndroid installed");
		}
	}
}
