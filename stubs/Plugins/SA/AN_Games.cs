// Stand-in for the Android Native plugin's Google Play Games achievements: unlocked ids are kept for the process.
using System;
using System.Collections.Generic;
using SA.Android.Content;
using SA.Android.GMS.Auth;
using SA.Foundation.Templates;
using UnityEngine;

namespace SA.Android.GMS.Games
{
	public class AN_AchievementsIntentResult : SA_Result
	{
		public AN_Intent Intent { get; private set; }

		public AN_AchievementsIntentResult(AN_Intent intent)
		{
			Intent = intent;
		}

		public AN_AchievementsIntentResult(SA_Error error) : base(error)
		{
		}
	}

	public class AN_AchievementsClient
	{
		public const string achievementsIntentAction = "com.google.android.gms.games.VIEW_ACHIEVEMENTS";

		List<string> unlockedIds = new List<string>();

		public void Unlock(string achievementId)
		{
			if (unlockedIds.Contains(achievementId))
				return;
			unlockedIds.Add(achievementId);
			Debug.Log("Achievement unlocked: " + achievementId);
		}

		/// <summary>
		/// The intent that opens the achievements page; fails when nobody is signed in.
		/// </summary>
		public void GetAchievementsIntent(Action<AN_AchievementsIntentResult> callback)
		{
			if (AN_GoogleSignIn.GetLastSignedInAccount() == null)
			{
				callback(new AN_AchievementsIntentResult(new SA_Error(4, "Not signed in")));
				return;
			}
			callback(new AN_AchievementsIntentResult(new AN_Intent(achievementsIntentAction)));
		}
	}

	public static class AN_Games
	{
		static AN_AchievementsClient achievementsClient;

		public static AN_AchievementsClient GetAchievementsClient()
		{
			if (achievementsClient == null)
				achievementsClient = new AN_AchievementsClient();
			return achievementsClient;
		}
	}
}
