using UnityEngine;
using UnityEngine.UI;

using TMPro;

/// <summary>
/// One carousel button (board, character, trick or location); the screens fill it in.
/// </summary>
public class ShopButton : MonoBehaviour
{
	public string iap_id;

	public Image itemImage;
	public Image upgradeImage;
	public Image checkEnabledImage;
	public Image checkDisabledImage;

	public GameObject itemModelHolder;
	public GameObject buyButton;
	public GameObject vendingButton;

	public TextMeshProUGUI itemNameText;
	public TextMeshProUGUI priceText;
	public TextMeshProUGUI highscoreText;
	public TextMeshProUGUI flipsText;
	public TextMeshProUGUI vertText;

	public Button selectButton;
	public Button selectedButton;
}
