/*
 * Defines the character catalogue and stores each character's unlock state, stats, upgrades and
 * training state in EncryptedPlayerPrefs under "ch" plus list-index keys. Loading restores these
 * values by matching saved ids against the list that InitCharacters builds. Lookups go by id or
 * purchase id, and GetRandomLockedCharacter picks among locked characters with equal odds and
 * returns the chosen one's purchase id.
 */
using UnityEngine;
using System;

public partial class Data
{
	/// <summary>
	/// The last two arguments are technique and coincentration, the starting indexes that
	/// GetScoreMultiplier and GetPickupDelay read. Only Ace starts unlocked.
	/// </summary>
	public void InitCharacters()
	{
		//default is Ace (base stats are 0/0)
		characters.Add(new Character(0, "Ace", "CharAce", "flipskater.iap.character01", 0, true, 0.1f, 0, 0));
		characters.Add(new Character(1, "Will", "CharM02", "flipskater.iap.character02", 0, false, 0.1f, 1, 0));
		characters.Add(new Character(2, "Sana", "CF_05", "flipskater.iap.character03", 0, false, 0.1f, 1, 0));
		characters.Add(new Character(3, "Jessica", "Char_F00", "flipskater.iap.character05", 0, false, 0.1f, 0, 1));
		characters.Add(new Character(4, "Mark", "Char_M03_HatFix", "flipskater.iap.character06", 0, false, 0.1f, 0, 0));
	}
		
	public void SaveCharacters()
	{
		EncryptedPlayerPrefs.SetInt("selectedCharacterId", this.selectedCharacterId);

		for(int i = 0; i < characters.Count; i++)
		{
			EncryptedPlayerPrefs.SetInt("ch" + i + "id", characters[i].id);
			EncryptedPlayerPrefs.SetInt("ch" + i + "unlocked", characters[i].unlocked ? 1 : 0);

			EncryptedPlayerPrefs.SetInt("ch" + i + "technique", characters[i].technique);
			EncryptedPlayerPrefs.SetInt("ch" + i + "coincentration", characters[i].coincentration);
			EncryptedPlayerPrefs.SetInt("ch" + i + "upgrades", characters[i].upgrades);

			EncryptedPlayerPrefs.SetInt("ch" + i + "trainingOn", characters[i].trainingOn ? 1 : 0);
			EncryptedPlayerPrefs.SetInt("ch" + i + "trainedSkill", characters[i].trainedSkill);
			GameState.Instance.WriteTimestamp("ch" + i + "trainingTime", characters[i].trainingTime); 
		}
	}

	/// <summary>
	/// Unlike LoadBoards, this scans only as many slots as the list holds. Fields missing from
	/// storage keep their InitCharacters values, except the training fields, which fall back to
	/// off, 0 and ReadTimestamp's result.
	/// </summary>
	public void LoadCharacters()
	{
		this.selectedCharacterId = EncryptedPlayerPrefs.GetInt("selectedCharacterId", 0);

		for(int i = 0; i < characters.Count; i++)
		{
			int savedId = -1;

			if(EncryptedPlayerPrefs.HasKey("ch" + i + "id"))
			{
				savedId = EncryptedPlayerPrefs.GetInt("ch" + i + "id", -1);
			}

			if(savedId >= 0)
			{
				for(int k = 0; k < characters.Count; k++)
				{
					if(characters[k].id == savedId)
					{
						if(EncryptedPlayerPrefs.HasKey("ch" + i + "unlocked"))
						{
							characters[k].unlocked = EncryptedPlayerPrefs.GetInt("ch" + i + "unlocked", 0) == 1;
						}

						if(EncryptedPlayerPrefs.HasKey("ch" + i + "technique"))
						{
							characters[k].technique = EncryptedPlayerPrefs.GetInt("ch" + i + "technique", 0);
						}

						if(EncryptedPlayerPrefs.HasKey("ch" + i + "coincentration"))
						{
							characters[k].coincentration = EncryptedPlayerPrefs.GetInt("ch" + i + "coincentration", 0);
						}

						if(EncryptedPlayerPrefs.HasKey("ch" + i + "upgrades"))
						{
							characters[k].upgrades = EncryptedPlayerPrefs.GetInt("ch" + i + "upgrades", 0);
						}

						characters[k].trainingOn = EncryptedPlayerPrefs.GetInt("ch" + i + "trainingOn", 0) == 1;
						characters[k].trainedSkill = EncryptedPlayerPrefs.GetInt("ch" + i + "trainedSkill", 0);
						characters[k].trainingTime = GameState.Instance.ReadTimestamp("ch" + i + "trainingTime", DateTime.UtcNow); 
								
						break;
					}
				}
			}

		}
	}

	public void LoadCharactersCloud()
	{

	}

	public Character GetCharacter(string _iap_id)
	{
		for(int i = 0; i < characters.Count; i++)
		{
			if(characters[i].iap_id.Equals(_iap_id))
			{
				return characters[i];
			}
		}

		return null;
	}

	public Character GetCharacter(int _id)
	{
		for(int i = 0; i < characters.Count; i++)
		{
			if(characters[i].id == _id)
			{
				return characters[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Maps ids 0 to 4 to the same number and any other id to layer 0. A new character therefore
	/// needs its own line here to get a separate animation layer.
	/// </summary>
	public int GetCharacterAnimLayer(int _id)
	{
		if(_id == 0) return 0;
		if(_id == 1) return 1;
		if(_id == 2) return 2;
		if(_id == 3) return 3;
		if(_id == 4) return 4;

		return 0;
	}

	public int GetLockedCharacterCount()
	{
		int c = 0;
		for(int i = 0; i < characters.Count; i++)
		{
			if(!characters[i].unlocked) c++;
		}

		return c;
	}

	/// <summary>
	/// Example: with only Will and Mark locked, total is 2 and Range returns 0 or 1; a result of 1
	/// returns Mark's purchase id. When nothing is locked, the method returns null.
	/// </summary>
	public string GetRandomLockedCharacter()
	{
		int total = GetLockedCharacterCount();
		int choosen = UnityEngine.Random.Range(0, total);
		int current = 0;

		for(int i = 0; i < characters.Count; i++)
		{
			if(!characters[i].unlocked)
			{
				if(current == choosen)
				{
					return characters[i].iap_id;
				}
				current++;
			}
		}

		return null;
	}
}
