using UnityEngine;

/// <summary>
/// The bottom menu bar.
/// </summary>
public class UIDeck : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
