/*
 * Defines the trick catalogue and stores only each trick's unlock and activation flags in
 * EncryptedPlayerPrefs under "tr" plus list-index keys, restoring them by id. Counting helpers
 * report locked, unlocked and active tricks, and GetRandomLockedTrick picks a locked trick's
 * purchase id with equal odds.
 */
using UnityEngine;
using System;

public partial class Data
{
	/// <summary>
	/// Every trick uses type 0 and character 0. Difficulty values from 0 to 2 index
	/// GetDifficultyString, and mecanim_id equals id in each entry.
	/// </summary>
	public void InitTricks()
	{
		//id, nome, iap_id, diff, type, points, character_id, unlocked, rarity, icon_name, mecanim_id
		tricks.Add(new Trick(0, "Frontside Air", "flipskater.iap.trick01", 0, 0, 100, 0, true, 0.1f, "FrontsideAir", 0));
		tricks.Add(new Trick(1, "Method Air", "flipskater.iap.trick02", 0, 0, 100, 0, false, 0.1f, "MethodAir", 1));
		tricks.Add(new Trick(2, "Tail Grab", "flipskater.iap.trick03", 0, 0, 100, 0, false, 0.1f, "TailGrab", 2));
		tricks.Add(new Trick(3, "Nose Grab", "flipskater.iap.trick04", 1, 0, 150, 0, false, 0.1f, "NoseGrab", 3));
		tricks.Add(new Trick(4, "Rocket Air", "flipskater.iap.trick05", 1, 0, 150, 0, false, 0.1f, "RocketAir", 4));
		tricks.Add(new Trick(5, "Christ Air", "flipskater.iap.trick06", 2, 0, 200, 0, false, 0.1f, "ChristAir", 5));
	}

	/// <summary>
	/// No selected-trick id is saved; only the per-trick flags are written.
	/// </summary>
	public void SaveTricks()
	{
		for(int i = 0; i < tricks.Count; i++)
		{
			EncryptedPlayerPrefs.SetInt("tr" + i + "id", tricks[i].id);
			EncryptedPlayerPrefs.SetInt("tr" + i + "unlocked", tricks[i].unlocked ? 1 : 0);
			EncryptedPlayerPrefs.SetInt("tr" + i + "activated", tricks[i].activated ? 1 : 0);
		}
	}

	public void LoadTricks()
	{
		for(int i = 0; i < tricks.Count; i++)
		{
			int savedId = -1;

			if(EncryptedPlayerPrefs.HasKey("tr" + i + "id"))
			{
				savedId = EncryptedPlayerPrefs.GetInt("tr" + i + "id", -1);
			}

			if(savedId >= 0)
			{
				for(int k = 0; k < tricks.Count; k++)
				{
					if(this.tricks[k].id == savedId)
					{
						if(EncryptedPlayerPrefs.HasKey("tr" + i + "unlocked"))
						{
							this.tricks[k].unlocked = EncryptedPlayerPrefs.GetInt("tr" + i + "unlocked", 0) == 1;
						}

						if(EncryptedPlayerPrefs.HasKey("tr" + i + "activated"))
						{
							// A saved activation flag replaces the constructor's default, which
							// copies the initial unlocked value.
							this.tricks[k].activated = EncryptedPlayerPrefs.GetInt("tr" + i + "activated", 0) == 1;
						}
						break;
					}
				}
			}

		}
	}

	public void LoadTricksCloud()
	{

	}

	public Trick GetTrick(string _iap_id)
	{
		for(int i = 0; i < tricks.Count; i++)
		{
			if(tricks[i].iap_id.Equals(_iap_id))
			{
				return tricks[i];
			}
		}

		return null;
	}

	public int GetLockedTrickCount()
	{
		int c = 0;
		for(int i = 0; i < tricks.Count; i++)
		{
			if(!tricks[i].unlocked) c++;
		}

		return c;
	}

	public int GetUnlockedTrickCount()
	{
		int c = 0;
		for(int i = 0; i < tricks.Count; i++)
		{
			if(tricks[i].unlocked) c++;
		}

		return c;
	}

	/// <summary>
	/// Counts only tricks that are both unlocked and activated, so an activated flag on a locked
	/// trick is not counted.
	/// </summary>
	public int GetActiveTrickCount()
	{
		int c = 0;
		for(int i = 0; i < tricks.Count; i++)
		{
			if(tricks[i].unlocked && tricks[i].activated) c++;
		}

		return c;
	}

	/// <summary>
	/// Returns null when no trick is locked.
	/// </summary>
	public string GetRandomLockedTrick()
	{
		int total = GetLockedTrickCount();
		int choosen = UnityEngine.Random.Range(0, total);
		int current = 0;

		for(int i = 0; i < tricks.Count; i++)
		{
			if(!tricks[i].unlocked)
			{
				if(current == choosen)
				{
					return tricks[i].iap_id;
				}
				current++;
			}
		}

		return null;
	}
}
