using UnityEngine;

/// <summary>
/// A popup: Show activates it and pops its panel in, Close hides it.
/// </summary>
public class UIDialogue : MonoBehaviour
{
	public GameObject dialogue;

	Vector3 scale;

	void Awake()
	{
		// The panel's own scale is kept, so a pop-in cut short by Close does not shrink the next one.
		scale = dialogue.transform.localScale;
	}

	public void Show()
	{
		gameObject.SetActive(true);
		dialogue.SetActive(true);
		dialogue.transform.localScale = scale;

		SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_popupShowUp, transform.position, pitchVariance.Mild);
		StartCoroutine(GameState.Instance.EaseIn(dialogue, 0.3f));
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}
