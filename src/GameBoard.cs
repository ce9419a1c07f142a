using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rider's board in a run: the run's results, the rider built from the selected character and board,
/// and what ends a run (a crash, then the Save Me offer or game over).
/// </summary>
public class GameBoard : MonoBehaviour
{
	public int score;
	public bool newBestScore;
	public int jumpCount;
	public float maxHeight;
	public int flipCount;
	public int longestStreak;
	public int pickups;
	/// <summary>
	/// Continues used in this run; the next continue costs that many gems (the first is a video).
	/// </summary>
	public int saveMeCount;
	public bool crashed;

	/// <summary>
	/// The rider built by Reset, a child of this object.
	/// </summary>
	public GameObject rider;
	/// <summary>
	/// The run's pinata and pickup objects, when the run has spawned any.
	/// </summary>
	public GameObject pinata;
	public List<GameObject> spawnedPickups = new List<GameObject>();

	/// <summary>
	/// Set once the crashed run's results are stored, so entering GameOver again stores nothing.
	/// </summary>
	bool recorded;

	/// <summary>
	/// Clears the run and rebuilds the rider from the selected character and board.
	/// </summary>
	public void Reset()
	{
		score = 0;
		newBestScore = false;
		jumpCount = 0;
		maxHeight = 0.0f;
		flipCount = 0;
		longestStreak = 0;
		pickups = 0;
		saveMeCount = 0;
		crashed = false;
		recorded = false;

		Data.Character character = GameState.Instance.data.GetCharacter(GameState.Instance.data.selectedCharacterId);
		Data.Board boardData = GameState.Instance.data.GetBoard(GameState.Instance.data.selectedBoardId);

		if(rider != null)
		{
			Destroy(rider);
		}

		rider = Instantiate(Resources.Load(GameState.prefabsPath + character.prefab_name), transform, false) as GameObject;
		rider.SetActive(true);
		rider.GetComponent<GameCharacter>().SetRimLight(GameState.Instance.rimLightOn);

		// The board prefab is only a source for its mesh and material, as on the menu previews.
		GameObject boardModel = Instantiate(Resources.Load(GameState.prefabsPath + boardData.prefab_name), Vector3.zero, Quaternion.identity) as GameObject;
		rider.GetComponent<GameCharacter>().board.GetComponent<MeshFilter>().mesh = boardModel.GetComponent<MeshFilter>().sharedMesh;
		rider.GetComponent<GameCharacter>().board.GetComponent<MeshRenderer>().material = boardModel.GetComponent<MeshRenderer>().sharedMaterial;
		DestroyImmediate(boardModel);

		Animator anim = rider.transform.GetComponentInChildren<Animator>();
		anim.SetLayerWeight(GameState.Instance.data.GetCharacterAnimLayer(character.id), 1.0f);
	}

	/// <summary>
	/// Ends the ride: the Save Me offer opens when it is switched on, otherwise the run goes to game over.
	/// </summary>
	public void Crash()
	{
		crashed = true;

		if(GameState.Instance.saveMeOn)
		{
			GameState.Instance.gameUI.UISaveMe.GetComponent<UIDialogue>().Show();
		}
		else
		{
			GameState.Instance.gameUI.ChangeState(gameState.GameOver);
		}
	}

	/// <summary>
	/// Continues a crashed run; each continue raises the gem price of the next.
	/// </summary>
	public void SaveMe()
	{
		crashed = false;
		saveMeCount++;
	}

	public void ClearPinata()
	{
		if(pinata != null)
		{
			Destroy(pinata);
			pinata = null;
		}
	}

	/// <summary>
	/// Called on entering GameOver: a crashed run's results go into the location's records once, and the
	/// coins UIGameOver shows (pickups plus one per full 300 points) are added.
	/// </summary>
	public void RecordRun()
	{
		if(!crashed || recorded) return;
		recorded = true;

		Data.Location location = GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId);

		if(score > location.highscore)
		{
			location.highscore = score;
			newBestScore = true;
		}
		if(flipCount > location.flips)
		{
			location.flips = flipCount;
		}
		if(maxHeight > location.highestVert)
		{
			location.highestVert = maxHeight;
		}

		GameState.Instance.coinsCount += pickups + Mathf.FloorToInt(score / 300f);
		GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();

		GameState.Instance.SaveBase();
	}
}
