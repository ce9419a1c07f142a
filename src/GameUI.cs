using UnityEngine;

using TMPro;

/// <summary>
/// The screens and dialogues on the canvas, and the switch between game states.
/// </summary>
public class GameUI : MonoBehaviour
{
	public GameObject UIMainMenu;
	public GameObject UIStore;
	public GameObject UIMap;
	public GameObject UICharacter;
	public GameObject UIBoard;
	public GameObject UITrick;
	public GameObject UIVending;
	public GameObject UICurrency;
	public GameObject UIDeck;
	public GameObject UIPinata;
	public GameObject UIHelpPoints;
	public GameObject UIPurchase;
	public GameObject UISettings;
	public GameObject UIGameOver;
	public GameObject UIOther;
	public GameObject UISaveMe;
	public GameObject UIVideoAd;
	public GameObject UIRateUs;
	public GameObject UIGDPR;
	public GameObject UINotification;
	public GameObject UIBoostNotification;

	/// <summary>
	/// The text of the UINotification banner.
	/// </summary>
	public TextMeshProUGUI notificationText;

	/// <summary>
	/// The screen each state shows; the run itself (Game) has none.
	/// </summary>
	GameObject GetScreen(gameState _state)
	{
		switch(_state)
		{
			case gameState.MainMenu: return UIMainMenu;
			case gameState.GameOver: return UIGameOver;
			case gameState.Pinata: return UIPinata;
			case gameState.Map: return UIMap;
			case gameState.Character: return UICharacter;
			case gameState.Board: return UIBoard;
			case gameState.Trick: return UITrick;
			case gameState.Vending: return UIVending;
			case gameState.Store: return UIStore;
			case gameState.Settings: return UISettings;
			case gameState.Other: return UIOther;
		}

		return null;
	}

	public void ChangeState(gameState _state)
	{
		GameState.previousGameState = GameState.currentGameState;
		GameState.currentGameState = _state;

		GameObject oldScreen = GetScreen(GameState.previousGameState);
		if(oldScreen != null)
		{
			oldScreen.SetActive(false);
		}

		if(_state == gameState.Game || _state == gameState.Pinata)
		{
			// The run and its pinata reward show no menus, deck or currency; a continue leaves the Save Me
			// offer behind, so it closes here too.
			foreach(gameState state in System.Enum.GetValues(typeof(gameState)))
			{
				GameObject screen = GetScreen(state);
				if(screen != null)
				{
					screen.SetActive(false);
				}
			}
			UISaveMe.SetActive(false);
			UIDeck.GetComponent<UIDeck>().Hide();
			UICurrency.SetActive(false);
		}
		else
		{
			UIDeck.GetComponent<UIDeck>().Show();
			UICurrency.SetActive(true);
		}

		GameObject newScreen = GetScreen(_state);
		if(newScreen != null)
		{
			newScreen.SetActive(true);
		}

		if(_state == gameState.Vending)
		{
			UIVending.GetComponent<UIVending>().Show();
		}
		else if(_state == gameState.GameOver)
		{
			// The run is recorded first, so the screen shows the new best score.
			GameState.Instance.board.RecordRun();
			UIGameOver.GetComponent<UIGameOver>().Show();
		}
		else if(_state == gameState.Other)
		{
			UIOther.GetComponent<UIOther>().Show();
		}
	}

	public void ShowNotEnoughCoinsDialogue()
	{
		UIPurchase.GetComponent<UIPurchase>().Show("Not enough coins", "You need more coins for this.\nGet coins in the store or from the vending machine!", true);
	}

	public void ShowNotEnoughGemsDialogue()
	{
		UIPurchase.GetComponent<UIPurchase>().Show("Not enough gems", "You need more gems for this.\nGet gems in the store!", true);
	}

	public void ShowTrainingFinishedNotification(string _text)
	{
		notificationText.text = _text;
		UINotification.GetComponent<UINotification>().Show();
	}

	/// <summary>
	/// Opens the rating dialogue unless the player has already rated.
	/// </summary>
	public void ShowRateUsDialogue()
	{
		if(GameState.Instance.rated) return;

		UIRateUs.GetComponent<UIRateUs>().Init();
		UIRateUs.GetComponent<UIDialogue>().Show();
	}

	public void ShowHelpPointsDialogue()
	{
		UIHelpPoints.GetComponent<UIDialogue>().Show();
	}

	/// <summary>
	/// _context tags the consent events with the place the dialogue was opened from.
	/// </summary>
	public void ShowGDPRDialogue(string _context)
	{
		UIGDPR.GetComponent<UIGDPR>().context = _context;
		UIGDPR.GetComponent<UIDialogue>().Show();
	}
}
