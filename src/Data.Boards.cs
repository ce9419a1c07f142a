/*
 * Defines the board catalogue and stores each board's progress through EncryptedPlayerPrefs.
 * InitBoards fills the shared boards list. LoadBoards later overwrites the changeable fields of
 * boards whose ids match saved slots, and SaveBoards writes those fields back under keys built
 * from each board's list position. The lookup helpers search the list one entry at a time by id or
 * purchase id. GetRandomBoard picks a tier by weighted chance, then picks a board in that tier
 * with equal odds, and returns its purchase id.
 */
using UnityEngine;
using System;

public partial class Data
{
	/// <summary>
	/// Ids are not contiguous, so the rest of the code finds boards by id and never by list
	/// position. The list holds 12 Standard, 6 Pro, 4 Champion and 2 Legend boards, and this split
	/// sets how many candidates GetRandomBoard has in each tier.
	/// </summary>
	public void InitBoards()
	{
		//standard boards
		//id, nome, prefab, iap_id, id do location, location boost, location boost acc, unlocked, rarity, type,  height e acceleration aprovados por cliente
		boards.Add(new Board(0, "Standard", "Board01", "flipskater.iap.board01", -1, 0, 0, true, 0.1f, Board.Type.Standard, 0, 1, Board.Spin.Normal));
		boards.Add(new Board(1, "Tuxedo", "Board02", "flipskater.iap.board02", 0, 1, 0, false, 0.1f, Board.Type.Standard, 1, 1, Board.Spin.VeryLow));
		boards.Add(new Board(2, "Tag", "Board03", "flipskater.iap.board03", 0, 0, 1, false, 0.1f, Board.Type.Standard, 2, 1, Board.Spin.VeryLow));
		boards.Add(new Board(3, "Peace", "Board04", "flipskater.iap.board04", 1, 1, 0, false, 0.1f, Board.Type.Standard, 1, 2, Board.Spin.VeryLow));
		boards.Add(new Board(4, "Zebra", "Board05", "flipskater.iap.board05", 1, 0, 1, false, 0.1f, Board.Type.Standard, 1, 0, Board.Spin.Low));
		boards.Add(new Board(5, "Jade", "Board06", "flipskater.iap.board06", 2, 1, 0, false, 0.1f, Board.Type.Standard, 3, 0, Board.Spin.Low));
		boards.Add(new Board(6, "Burger", "Board07", "flipskater.iap.board07", 2, 0, 1, false, 0.1f, Board.Type.Standard, 2, 1, Board.Spin.Low));
		boards.Add(new Board(7, "Mystic", "Board08", "flipskater.iap.board08", 3, 1, 0, false, 0.1f, Board.Type.Standard, 3, 0, Board.Spin.Low));
		boards.Add(new Board(8, "Rainbow", "Board09", "flipskater.iap.board09", 3, 0, 1, false, 0.1f, Board.Type.Standard, 2, 0, Board.Spin.Low));
		boards.Add(new Board(9, "Sunset", "Board10", "flipskater.iap.board10", 4, 1, 0, false, 0.1f, Board.Type.Standard, 0, 2, Board.Spin.Normal));
		boards.Add(new Board(10, "Atom", "Board11", "flipskater.iap.board11", 4, 0, 1, false, 0.1f, Board.Type.Standard, 1, 2, Board.Spin.Normal));
		boards.Add(new Board(12, "Neo", "Board13", "flipskater.iap.board13", 5, 0, 1, false, 0.1f, Board.Type.Standard, 2, 1, Board.Spin.High));

		boards.Add(new Board(13, "Aurora", "Board14", "flipskater.iap.board14", 6, 1, 1, false, 0.1f, Board.Type.Pro, 4, 3, Board.Spin.VeryLow));
		boards.Add(new Board(14, "Wolf", "Board15", "flipskater.iap.board15", 5, 0, 2, false, 0.1f, Board.Type.Pro, 2, 5, Board.Spin.Low));
		boards.Add(new Board(15, "Cosmos", "Board16", "flipskater.iap.board16", 1, 2, 0, false, 0.1f, Board.Type.Pro, 3, 3, Board.Spin.Normal));
		boards.Add(new Board(16, "Fighter", "Board17", "flipskater.iap.board17", 4, 1, 1, false, 0.1f, Board.Type.Pro, 3, 2, Board.Spin.Normal));
		boards.Add(new Board(17, "Pixel", "Board18", "flipskater.iap.board18", 3, 1, 1, false, 0.1f, Board.Type.Pro, 4, 2, Board.Spin.High));
		boards.Add(new Board(18, "Magma", "Board19", "flipskater.iap.board19", 7, 0, 0, false, 0.1f, Board.Type.Pro, 5, 2, Board.Spin.VeryHigh));

		boards.Add(new Board(19, "Alien", "Board20", "flipskater.iap.board20", 0, 1, 2, false, 0.1f, Board.Type.Champion, 5, 4, Board.Spin.High));
		boards.Add(new Board(20, "Neutron", "Board21", "flipskater.iap.board21", 2, 3, 0, false, 0.1f, Board.Type.Champion, 6, 5, Board.Spin.High));
		boards.Add(new Board(21, "Diamond", "Board22", "flipskater.iap.board22", 4, 2, 1, false, 0.1f, Board.Type.Champion, 7, 3, Board.Spin.VeryHigh));
		boards.Add(new Board(22, "Skull", "Board23", "flipskater.iap.board23", 7, 0, 3, false, 0.1f, Board.Type.Champion, 4, 6, Board.Spin.VeryHigh));

		boards.Add(new Board(23, "Samurai", "Board24", "flipskater.iap.board24", 3, 2, 2, false, 0.1f, Board.Type.Legend, 7, 8, Board.Spin.VeryHigh));
		boards.Add(new Board(24, "Hotdog", "Board25", "flipskater.iap.board25", 5, 1, 3, false, 0.1f, Board.Type.Legend, 10, 5, Board.Spin.VeryHigh));
	}
		
	/// <summary>
	/// Keys use the list index, not the id. For example, the board with id 12 sits at index 11, so
	/// it is written as "bo11id" = 12 along with "bo11height" and its other fields. Catalogue
	/// fields such as name, type and spin are not saved.
	/// </summary>
	public void SaveBoards()
	{
		EncryptedPlayerPrefs.SetInt("selectedBoardId", this.selectedBoardId);

		for(int i = 0; i < boards.Count; i++)
		{
			EncryptedPlayerPrefs.SetInt("bo" + i + "id", boards[i].id);
			EncryptedPlayerPrefs.SetInt("bo" + i + "unlocked", boards[i].unlocked ? 1 : 0);
			EncryptedPlayerPrefs.SetInt("bo" + i + "height", boards[i].height);
			EncryptedPlayerPrefs.SetInt("bo" + i + "acceleration", boards[i].acceleration);
			EncryptedPlayerPrefs.SetInt("bo" + i + "upgrades", boards[i].upgrades);
			EncryptedPlayerPrefs.SetInt("bo" + i + "duplicates", boards[i].duplicates);

			EncryptedPlayerPrefs.SetInt("bo" + i + "trainingOn", boards[i].trainingOn ? 1 : 0);
			EncryptedPlayerPrefs.SetInt("bo" + i + "trainedSkill", boards[i].trainedSkill);
			// Training time is a DateTime, so it goes through GameState's timestamp writer rather
			// than SetInt.
			GameState.Instance.WriteTimestamp("bo" + i + "trainingTime", boards[i].trainingTime); 
		}
	}

	/// <summary>
	/// Must run after InitBoards, because it only updates boards that are already in the list. A
	/// saved slot whose id matches no board is ignored.
	/// </summary>
	public void LoadBoards()
	{
		this.selectedBoardId = EncryptedPlayerPrefs.GetInt("selectedBoardId", 0);

		// Scans eight slot indices past the current list length. A slot with no id key leaves
		// savedId at -1 and is skipped, so the extra iterations cost only key lookups.
		for(int i = 0; i < boards.Count + 8; i++)
		{
			int savedId = -1;

			if(EncryptedPlayerPrefs.HasKey("bo" + i + "id"))
			{
				savedId = EncryptedPlayerPrefs.GetInt("bo" + i + "id", -1);
			}

			if(savedId >= 0)
			{
				// Matching by id lets a slot's data reach the right board even if that board now
				// sits at a different list position than when it was saved.
				for(int k = 0; k < boards.Count; k++)
				{
					if(boards[k].id == savedId)
					{
						// Each HasKey guard keeps the InitBoards value when that field was never
						// saved.
						if(EncryptedPlayerPrefs.HasKey("bo" + i + "unlocked"))
						{
							boards[k].unlocked = EncryptedPlayerPrefs.GetInt("bo" + i + "unlocked", 0) == 1;
						}
					
						if(EncryptedPlayerPrefs.HasKey("bo" + i + "height"))
						{
							boards[k].height = EncryptedPlayerPrefs.GetInt("bo" + i + "height", 0);
						}
					
						if(EncryptedPlayerPrefs.HasKey("bo" + i + "acceleration"))
						{
							boards[k].acceleration = EncryptedPlayerPrefs.GetInt("bo" + i + "acceleration", 0);
						}
					
						if(EncryptedPlayerPrefs.HasKey("bo" + i + "upgrades"))
						{
							boards[k].upgrades = EncryptedPlayerPrefs.GetInt("bo" + i + "upgrades", 0);
						}

						if(EncryptedPlayerPrefs.HasKey("bo" + i + "duplicates"))
						{
							boards[k].duplicates = EncryptedPlayerPrefs.GetInt("bo" + i + "duplicates", 0);
						}

						// These three reads have no HasKey guard. A missing key gives training
						// off, skill 0, and for the time whatever ReadTimestamp returns when given
						// the current UTC time as its second argument.
						boards[k].trainingOn = EncryptedPlayerPrefs.GetInt("bo" + i + "trainingOn", 0) == 1;
						boards[k].trainedSkill = EncryptedPlayerPrefs.GetInt("bo" + i + "trainedSkill", 0);
						boards[k].trainingTime = GameState.Instance.ReadTimestamp("bo" + i + "trainingTime", DateTime.UtcNow); 
		
						break;
					}
				}
			}

		}
	}

	public void LoadBoardsCloud()
	{

	}

	/// <summary>
	/// Linear search by purchase id. Returns the first match, or null if none matches.
	/// </summary>
	public Board GetBoard(string _iap_id)
	{
		for(int i = 0; i < boards.Count; i++)
		{
			if(boards[i].iap_id.Equals(_iap_id))
			{
				return boards[i];
			}
		}

		return null;
	}

	public Board GetBoard(int _id)
	{
		for(int i = 0; i < boards.Count; i++)
		{
			if(boards[i].id == _id)
			{
				return boards[i];
			}
		}

		return null;
	}

	public int GetLockedBoardCount()
	{
		int c = 0;
		for(int i = 0; i < boards.Count; i++)
		{
			if(!boards[i].unlocked) c++;
		}

		return c;
	}

	/// <summary>
	/// Counts boards that are both still locked and of the given tier.
	/// </summary>
	public int GetLockedBoardCount(Board.Type _type)
	{
		int c = 0;
		for(int i = 0; i < boards.Count; i++)
		{
			if(!boards[i].unlocked && boards[i].type == _type) c++;
		}

		return c;
	}

	public int GetBoardTypeCount(Board.Type _type)
	{
		int c = 0;
		for(int i = 0; i < boards.Count; i++)
		{
			if(boards[i].type == _type) c++;
		}

		return c;
	}

	/// <summary>
	/// Random.value lies in [0,1], so the tiers come out at roughly 66% Standard, 25% Pro, 7%
	/// Champion and 2% Legend. The lower bounds in the else-if tests repeat what earlier branches
	/// already rule out.
	/// </summary>
	public string GetRandomBoard()
	{
		float n = UnityEngine.Random.value;
		Board.Type boardType = Board.Type.Standard;

		if(n <= 0.66f)
		{
			boardType = Board.Type.Standard;
		}
		else if (n > 0.66f && n <= 0.91f)
		{
			boardType = Board.Type.Pro;
		}
		else if (n > 0.91f && n <= 0.98f)
		{
			boardType = Board.Type.Champion;
		}
		else if (n > 0.98f && n <= 1.0f)
		{
			boardType = Board.Type.Legend;
		}

		// Example: n = 0.95 selects Champion, which has 4 boards. Range(0, 4) returns a value from
		// 0 to 3, and a value of 2 walks to the third Champion in list order, Diamond, whose
		// purchase id is returned. If a tier has no boards, Range(0, 0) yields 0, the loop matches
		// nothing and the method returns null.
		int total = GetBoardTypeCount(boardType);
		int choosen = UnityEngine.Random.Range(0, total);
		int current = 0;

		for(int i = 0; i < boards.Count; i++)
		{
			if(boards[i].type == boardType)
			{
				if(current == choosen)
				{
					return boards[i].iap_id;
				}
				current++;
			}
		}

		return null;
	}
}
