/*
 * Runs the timed continue offer at the end of a run. OnEnable restarts the timer, writes a message
 * comparing the score with the location's high score, and offers either the gem cost or a video.
 * Update drains the fill over duration seconds, and when time runs out it takes the same exit as
 * closing. That exit goes to the piñata state if one was picked up, otherwise to game over, and
 * reports the match either way.
 */
using UnityEngine;

using TMPro;

public class UISaveMe : MonoBehaviour {

	public UnityEngine.UI.Image 		timerImage;
	public float 						duration = 4;
	public float 						timerStart;
	
	public TextMeshProUGUI				infoText;

	public GameObject 					saveMeVideo;
	public GameObject 					saveMeGems;
	public TextMeshProUGUI				gemsCountText;

	void OnEnable() {
		timerImage.fillAmount = 1;
		timerStart = Time.time;

		// A score equal to the high score counts as a new record. Otherwise the shortfall is
		// shown; for example, a high score of 500 and a score of 420 give "80 to beat your
		// Record".
		if(GameState.Instance.board.score >= GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId).highscore) {
			infoText.text = "New Record!\nContinue to increase it!";
		} else {
			infoText.text = "Don’t give up now!\n" + (GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId).highscore - GameState.Instance.board.score) + " to beat your Record";
		}

		// saveMeCount is both the gem price shown and the amount deducted; at 0 the video option
		// is offered instead.
		if(GameState.Instance.board.saveMeCount > 0) {
			saveMeVideo.SetActive(false);
			saveMeGems.SetActive(true);

			gemsCountText.text = GameState.Instance.board.saveMeCount.ToString();
		} else {
			saveMeVideo.SetActive(true);
			saveMeGems.SetActive(false);
		}
	}

	public void SaveMeGems() {
		// When affordable, gems are deducted and saved before the run resumes. When they are not,
		// the dialogue closes and goes straight to game over without the piñata check.
		if(GameState.Instance.goldCount >= GameState.Instance.board.saveMeCount) {
			GameState.Instance.goldCount -= GameState.Instance.board.saveMeCount;

			SkaterGoliath.Instance.SendVirtualCurrencyPurchase(1, GameState.Instance.board.saveMeCount, "save_me_gems", "save_me");

			GameState.Instance.SaveBase();
			GameState.Instance.board.SaveMe();
			GameState.Instance.gameUI.ChangeState(gameState.Game);
		} else {
			GameState.Instance.gameUI.ShowNotEnoughGemsDialogue();
			GetComponent<UIDialogue>().Close();

			GameState.Instance.gameUI.ChangeState(gameState.GameOver);

			SkaterGoliath.Instance.SendMatch();
		}
	}

	void Start() {
    }


	void Update() {
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
			ButtonClose();
		}

		// With duration 4 and 1 s elapsed, the fill is (4-1)/4 = 0.75. Once it reaches 0 the
		// dialogue closes on its own.
		float animatedFill = (duration - (Time.time - timerStart))/duration;
		if(animatedFill > 0) {
            timerImage.fillAmount = animatedFill;
        }
		else {			
			timerImage.fillAmount = 0;

			GetComponent<UIDialogue>().Close();
			if(GameState.Instance.pickedUpPinata) {
				GameState.Instance.gameUI.ChangeState(gameState.Pinata);
			} else {
				GameState.Instance.gameUI.ChangeState(gameState.GameOver);
			}
            SkaterGoliath.Instance.SendMatch();
        }
	}

    public void ButtonClose() {
		GetComponent<UIDialogue>().Close();
		if(GameState.Instance.pickedUpPinata) {
			GameState.Instance.gameUI.ChangeState(gameState.Pinata);
		} else {
			GameState.Instance.gameUI.ChangeState(gameState.GameOver);
		}

		SkaterGoliath.Instance.SendMatch();
    }

}
