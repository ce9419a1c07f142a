// Stand-in for the Android Native plugin's Google sign-in: signing in gives a local account, kept for the process.
using System;
using SA.Foundation.Templates;
using UnityEngine;

namespace SA.Android.GMS.Auth
{
	public class AN_GoogleSignInAccount
	{
		string id;
		string displayName;

		public AN_GoogleSignInAccount(string id, string displayName)
		{
			this.id = id;
			this.displayName = displayName;
		}

		public string GetId()
		{
			return id;
		}

		public string GetDisplayName()
		{
			return displayName;
		}
	}

	public class AN_GoogleSignInResult : SA_Result
	{
		public AN_GoogleSignInAccount Account { get; private set; }

		public AN_GoogleSignInResult(AN_GoogleSignInAccount account)
		{
			Account = account;
		}
	}

	public static class AN_GoogleSignIn
	{
		static AN_GoogleSignInAccount lastSignedInAccount;

		/// <summary>
		/// Null until SignIn has run in this process.
		/// </summary>
		public static AN_GoogleSignInAccount GetLastSignedInAccount()
		{
			return lastSignedInAccount;
		}

		/// <summary>
		/// Signs in the device's local user; signing in again keeps the same account.
		/// </summary>
		public static void SignIn(Action<AN_GoogleSignInResult> callback)
		{
			if (lastSignedInAccount == null)
			{
				lastSignedInAccount = new AN_GoogleSignInAccount("local-" + Guid.NewGuid().ToString("N"), Environment.UserName);
				Debug.Log("Google sign-in: signed in as " + lastSignedInAccount.GetDisplayName() + " (" + lastSignedInAccount.GetId() + ")");
			}
			callback(new AN_GoogleSignInResult(lastSignedInAccount));
		}
	}
}
