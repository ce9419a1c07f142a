/*
 * Relays the entry animation event to UIVending.EnterSceneFinished on the game UI.
 */
using UnityEngine;

public class VendingMachine : MonoBehaviour
{
    public void EnterSceneFinished()
    {
        GameState.Instance.gameUI.UIVending.GetComponent<UIVending>().EnterSceneFinished();
    }
}
