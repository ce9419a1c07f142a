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
			Debug.Log("Ad " + name + " showing");
			// The ad plays on an object of its own, as the SDK's player does.
			new GameObject("Ad " + name).AddComponent<Player>().Play(this);
		}

		void Finish()
		{
			showing = false;
			Debug.Log("Ad " + name + " finished");
			if (OnFinished != null)
				OnFinished(true);
		}

		/// <summary>
		/// Finishes the ad in a frame after the one it was shown in.
		/// </summary>
		class Player : MonoBehaviour
		{
			AdPlacement placement;
			int shownFrame;

			public void Play(AdPlacement placement)
			{
				this.placement = placement;
				shownFrame = Time.frameCount;
			}

			void Update()
			{
				if (Time.frameCount <= shownFrame)
					return;

				Destroy(gameObject);
				placement.Finish();
			}
		}
	}
}
