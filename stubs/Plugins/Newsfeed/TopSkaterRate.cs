// Stand-in for the rate-us pop-up SDK: the rating pop-up is written to the log.
using UnityEngine;

public class TopSkaterRate
{
	private static TopSkaterRate instance;

	public static TopSkaterRate Instance
	{
		get
		{
			if (instance == null)
				instance = new TopSkaterRate();
			return instance;
		}
	}

	/// <summary>
	/// The stand-in sets no conditions of its own, so the pop-up always shows.
	/// </summary>
	public void ShowPopupOnConditions()
	{
		Debug.Log("TopSkaterRate pop-up: Enjoying the game? Rate us!");
	}
}
