// Stand-in for the Android Native plugin's AN_ProxyActivity: starting an intent logs the page it opens, which then returns at once.
using System;
using SA.Android.Content;
using SA.Foundation.Templates;
using UnityEngine;

namespace SA.Android.App
{
	public class AN_ActivityResult : SA_Result
	{
	}

	public class AN_ProxyActivity
	{
		public void StartActivityForResult(AN_Intent intent, Action<AN_ActivityResult> callback)
		{
			Debug.Log("Activity opened: " + intent.Action);
			callback(new AN_ActivityResult());
		}

		/// <summary>
		/// Closes the proxy; nothing stays open in the stand-in.
		/// </summary>
		public void Finish()
		{
		}
	}
}
