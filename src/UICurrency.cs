/*
 * Shows GameState's gold and coin totals, refreshed on enable and whenever other screens call
 * Refresh after spending.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class UICurrency : MonoBehaviour
{
	public TMPro.TextMeshProUGUI cashText;
	public TMPro.TextMeshProUGUI coinsText;

	void Start () 
	{
	}

	void Update () 
	{
	}

	void OnEnable()
	{
		Refresh();
	}

	public void Refresh()
	{
		cashText.text = GameState.Instance.goldCount.ToString();
		coinsText.text = GameState.Instance.coinsCount.ToString();
	}
}
