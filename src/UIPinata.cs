/*
 * Grants a reward as soon as the dialog is enabled. OnEnable counts the pickup, schedules the next
 * spawn and a notification, credits the current ad value in coins, rolls a new value and shows the
 * amount granted. Closing leads to the game-over screen.
 */
using TMPro;
using UnityEngine;

public class UIPinata : MonoBehaviour
{
    public TextMeshProUGUI coinValueText;
    public TextMeshProUGUI infoText;

    void OnEnable()
    {
        GameState.Instance.pinataCount++;

        // The first spawn comes back after 3 minutes, later ones after 60.
        int minNextSpawn = GameState.Instance.pinataCount <= 1 ? 3 : 60;

        GameState.Instance.pinataTime = System.DateTime.UtcNow.AddMinutes(minNextSpawn);

        GameState.Instance.SetUpNotification(1, minNextSpawn);

        // The granted amount is kept in previousAdValue because GenerateNewAdValue replaces
        // currentAdValue; the texts below read the kept value.
        GameState.Instance.previousAdValue = GameState.Instance.currentAdValue;
        GameState.Instance.coinsCount += GameState.Instance.previousAdValue;
        GameState.Instance.GenerateNewAdValue();
        GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();

        coinValueText.text = "+"+GameState.Instance.previousAdValue;
        infoText.text = "You have received " + GameState.Instance.previousAdValue + " coins!";

        GameState.Instance.pickedUpPinata = false;
    }

    public void ButtonClose()
    {
        GetComponent<UIDialogue>().Close();

        GameState.Instance.gameUI.ChangeState(gameState.GameOver);
    }

    void Update()
    {
        // The Android back key acts the same as the close button.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonClose();
        }
    }
}
