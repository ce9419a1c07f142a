// Stand-in for an Mc.Ads ad placement: a shown ad plays nothing and finishes, watched to the end, on the next frame.
using System;
using UnityEngine;

namespace Mc.Ads
{
	public class AdPlacement
	{
		public string name;

		/// <summary>
		/// Whether an ad is loaded; a test may set it false.
		/// </summary>
		public bool Ready = true;

		/// <summary>
		/// Called when a shown ad finishes; true means it was watched to the end (rewarded).
		/// </summary>
		public Action<bool> OnFinished;

		bool showing;
		int shownFrame;

		public AdPlacement(string name)
		{
			this.name = name;
		}

		public bool IsReady()
		{
			return Ready;
		}

		public bool IsShowing()
		{
			return showing;
		}

		public void Show()
		{
			if (!Ready || showing)
				return;

			showing = true;
			shownFrame = Time.frameCount;
			Debug.Log("Ad " + name + " showing");
		}

		/// <summary>
		/// Called once a frame; finishes an ad shown in an earlier frame.
		/// </summary>
		public void Tick()
		{
			if (!showing || Time.frameCount <= shownFrame)
				return;

			showing = false;
			Debug.Log("Ad " + name + " finished");
			if (OnFinished != null)
				OnFinished(true);
		}
	}
}
