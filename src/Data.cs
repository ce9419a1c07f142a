/*
 * Holds the catalogue and progress state for characters, boards, locations and tricks in public
 * lists that the partial files fill, save and load. The constructor builds the default catalogue,
 * and LoadData then applies saved progress on top and sets loaded. Save does nothing until loaded
 * is set, so the defaults cannot overwrite stored progress. Store prices arrive as AN_Product
 * results, are cached as LocalizedPrice pairs, and are copied onto locations and characters by
 * purchase id before the store, map and character screens refresh. The nested classes carry
 * per-item data and turn stat levels into gameplay values through fixed lookup tables.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using SA.Android.Vending.Billing;

public partial class Data
{
	/// <summary>
	/// Set only at the end of LoadData. It gates both Save and LoadCloudData.
	/// </summary>
	private bool loaded;
	public int selectedCharacterId;
	public int selectedBoardId;
	public int selectedLocationId;

	public List<Character> characters = new List<Character>();
	public List<Trick> tricks = new List<Trick>();
	public List<Board> boards = new List<Board>();
	public List<Location> locations = new List<Location>();

	/// <summary>
	/// InitLocalisedPrices appends to this list, and nothing here clears it.
	/// </summary>
	public List<LocalizedPrice> localisedPrices = new List<LocalizedPrice>();

	public Data()
	{
		loaded = false;

		InitCharacters();
		InitLocations();
		InitBoards();
		InitTricks();
	}

	/// <summary>
	/// Because loaded becomes true only after the LoadCloudData call below, that call returns
	/// without loading anything. The cloud loaders run only on a later LoadCloudData call while
	/// syncProgress is set.
	/// </summary>
	public void LoadData()
	{
		LoadCharacters();
		LoadLocations();
		LoadBoards();
		LoadTricks();

		LoadCloudData();

		loaded = true;
	}

	public void LoadCloudData()
	{
		if(loaded && GameState.Instance.syncProgress)
		{
			LoadCharactersCloud();
			LoadLocationsCloud();
			LoadBoardsCloud();
			LoadTricksCloud();
		}
	}

	/// <summary>
	/// Each call appends. If a product id appears more than once, InitPrices uses whichever entry
	/// comes first.
	/// </summary>
	public void InitLocalisedPrices(List<AN_Product> _result)
	{
		foreach(AN_Product p in _result)
		{
			localisedPrices.Add(new LocalizedPrice(p.ProductId, p.Price));
		}

		InitPrices();
	}

	/// <summary>
	/// Only locations and characters get prices, because boards and tricks have no price field. An
	/// item whose purchase id has no entry keeps its current price, which is "N/A" from
	/// construction.
	/// </summary>
	public void InitPrices()
	{
		for(int i = 0; i < locations.Count; i++)
		{
			foreach(LocalizedPrice lp in localisedPrices)
			{
				if(locations[i].iap_id.Equals(lp.inapp_id)) 
				{
					locations[i].price = lp.price;
					break;
				}
			}
		}

		for(int i = 0; i < characters.Count; i++)
		{
			foreach(LocalizedPrice lp in localisedPrices)
			{
				if(characters[i].iap_id.Equals(lp.inapp_id)) 
				{
					characters[i].price = lp.price;
					break;
				}
			}
		}

		// The store screen refreshes only when it is active, while the map and character screens
		// are always updated.
		if(GameState.Instance.gameUI.UIStore.activeSelf)
		{
			GameState.Instance.gameUI.UIStore.GetComponent<UIStore>().RefreshPrices();
		}

		GameState.Instance.gameUI.UIMap.GetComponent<UIMap>().UpdateItemsInfo();
		GameState.Instance.gameUI.UICharacter.GetComponent<UICharacter>().UpdateItems(true);
	}

	public void Save()
	{
		if(!loaded) return;

		SaveCharacters();
		SaveLocations();
		SaveTricks();
		SaveBoards();
	}

	/// <summary>
	/// Rebuilds the default catalogue in memory only. Stored prefs, the selected ids and loaded are
	/// left untouched, and prices return to "N/A" until InitPrices runs again.
	/// </summary>
	public void ResetAll()
	{
		characters.Clear();
		InitCharacters();

		locations.Clear();
		InitLocations();

		boards.Clear();
		InitBoards();

		tricks.Clear();
		InitTricks();
	}

	/// <summary>
	/// Changes memory only; nothing is stored until Save runs. Tricks are also activated, so they
	/// count in GetActiveTrickCount at once.
	/// </summary>
	public void UnlockAll()
	{
		for(int i = 0; i < characters.Count; i++)
		{
			characters[i].unlocked = true;
		}

		for(int i = 0; i < boards.Count; i++)
		{
			boards[i].unlocked = true;
		}

		for(int i = 0; i < locations.Count; i++)
		{
			locations[i].unlocked = true;
		}

		for(int i = 0; i < tricks.Count; i++)
		{
			tricks[i].unlocked = true;
			tricks[i].activated = true;
		}
	}

	public class Character
	{
		public int id;
		public string name;
		public string prefab_name;
		public string iap_id;
		public int technique;
		public int coincentration;
		public int exclusive_trick_id;
		public float rarity;
		public bool unlocked;

		public string price;
		public int upgrades;

		public bool trainingOn;
		public DateTime trainingTime;
		public int trainedSkill;

		public Character(int _id, string _name, string _prefab_name, string _iap_id, int _exclusive_trick_id, bool _unlocked, float _rarity, 
		                 int _technique, int _coincentration)
		{
			this.id = _id;
			this.name = _name;
			this.prefab_name = _prefab_name;
			this.iap_id = _iap_id;
			this.exclusive_trick_id = _exclusive_trick_id;
			this.unlocked = _unlocked;
			this.rarity = _rarity;
			this.technique = _technique;
			this.coincentration = _coincentration;
			this.trainingOn = false;
			this.trainingTime = DateTime.UtcNow;
			this.trainedSkill = 0;
			this.price = "N/A";
			this.upgrades = 0;
		}

		/// <summary>
		/// The table has 15 entries, so coincentration plus the one-step boost must stay within 0
		/// to 14, and no clamp is applied here. Example: coincentration 2 while
		/// performanceBoostTimer is above 0 gives index 3, a delay of 2.4.
		/// </summary>
		public float GetPickupDelay()
		{
			float[] delays = {3.0f, 2.8f, 2.6f, 2.4f, 2.2f, 2.0f, 1.8f, 1.6f, 1.4f, 1.2f, 1.0f, 
				0.8f, 0.6f, 0.4f, 0.2f};

			int selector = this.coincentration + ((GameState.Instance.performanceBoostTimer > 0.0f) ? 1 : 0);

			return delays[selector];
		}

		/// <summary>
		/// Same scheme over a 13-entry table, so the index must stay within 0 to 12. Example:
		/// technique 1 gives 1.2 without the boost and 1.4 with it.
		/// </summary>
		public float GetScoreMultiplier()
		{
			float[] multipliers = {1.0f, 1.2f, 1.4f, 1.6f, 1.8f, 2.0f, 2.2f, 2.3f, 2.4f, 2.6f, 
				2.8f, 3.0f, 3.2f};

			int selector = this.technique + ((GameState.Instance.performanceBoostTimer > 0.0f) ? 1 : 0);

			return multipliers[selector];
		}
	}

	public class Trick
	{
		public int id;
		public string name;
		public string iap_id;
		public int type;
		public int difficulty;
		public int points;
		public int character_id;
		public float rarity;
		public bool unlocked;
		public string icon_name;
		public int mecanim_id;
		public bool activated;

		public Trick(int _id, string _name, string _iap_id, int _difficulty, int _type, int _points, 
		             int _character_id, bool _unlocked, float _rarity, string _icon_name, int _mecanim_id)
		{
			this.id = _id;
			this.name = _name;
			this.iap_id = _iap_id;
			this.character_id = _character_id;
			this.unlocked = _unlocked;
			this.rarity = _rarity;
			this.type = _type;
			this.difficulty = _difficulty;
			this.points = _points;
			this.icon_name = _icon_name;
			this.mecanim_id = _mecanim_id;
			// A new trick starts activated exactly when it starts unlocked.
			this.activated = this.unlocked;
		}

		/// <summary>
		/// difficulty must be 0 to 2 here, and type must be 0 or 1 in GetTypeString.
		/// </summary>
		public string GetDifficultyString()
		{
			string[] difficulties = {"Easy", "Medium", "Hard"};

			return difficulties[this.difficulty];
		}

		public string GetTypeString()
		{
			string[] types = {"Common", "Special"};

			return types[this.type];
		}
	}

	public class Board
	{
		public enum Spin { VeryLow, Low, Normal, High, VeryHigh };
		public enum Type { Standard, Pro, Champion, Legend };

		public int id;
		public string name;
		public string prefab_name;
		public string iap_id;
		public int height;
		public int acceleration;
		public bool trainingOn;
		public DateTime trainingTime;
		public int trainedSkill;
		public Spin spin;
		public Type type;
		public int exclusive_location_id;
		public int location_height_boost;
		public int location_acceleration_boost;
		public float rarity;
		public bool unlocked;
		public int duplicates;
		public int upgrades;

		public Board(int _id, string _name, string _prefab_name, string _iap_id, 
		             int _exclusive_location_id, int _location_height_boost, int _location_acceleration_boost, bool _unlocked, float _rarity, 
		             Type _type, int _height, int _acceleration, Spin _spin)
		{
			this.id = _id;
			this.name = _name;
			this.prefab_name = _prefab_name;
			this.iap_id = _iap_id;
			this.exclusive_location_id = _exclusive_location_id;
			this.location_height_boost = _location_height_boost;
			this.location_acceleration_boost = _location_acceleration_boost;
			this.unlocked = _unlocked;
			this.rarity = _rarity;
			this.spin = _spin;
			this.type = _type;
			this.height = _height;
			this.acceleration = _acceleration;
			this.trainingOn = false;
			this.trainingTime = DateTime.UtcNow;
			this.trainedSkill = 0;
			this.duplicates = 0;
			this.upgrades = 0;
		}

		/// <summary>
		/// Indexes by the enum's underlying value, so the array order must follow the Spin
		/// declaration.
		/// </summary>
		public string GetSpinString()
		{
			string[] spins = {"Very Low", "Low", "Normal", "High", "Very High"};

			return spins[(int)spin];
		}

		/// <summary>
		/// Returns the name of the board's boost location, or null when no location has that id, as
		/// with -1 on the starter board.
		/// </summary>
		public string GetLocationBoostString()
		{
			if(GameState.Instance.data.GetLocation(this.exclusive_location_id) != null)
			{
				return GameState.Instance.data.GetLocation(this.exclusive_location_id).name;
			}

			return null;
		}

		/// <summary>
		/// The height boost applies only when the selected location's id equals
		/// exclusive_location_id, and the index is clamped to 0 to 14. Example: Fighter (height 3,
		/// location 4, height boost 1) at Grand Canyon with the performance boost active gives 3 +
		/// 1 + 1 = 5, a top speed of 17.5.
		/// </summary>
		public float GetMaxSpeed()
		{
			float[] speeds = {15.0f, 15.5f, 16.0f, 16.5f, 17.0f, 17.5f, 18.0f, 18.5f, 19.0f, 19.5f, 20.0f, 
					20.5f, 21.0f, 21.5f, 22.0f};

			int location_boost = 0;
			if(GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId).id == this.exclusive_location_id)
			{
				location_boost = this.location_height_boost;
			}

			int selector = Mathf.Clamp(this.height + ((GameState.Instance.performanceBoostTimer > 0.0f) ? 1 : 0) + location_boost, 0, speeds.Length - 1);

			return speeds[selector];
		}

		/// <summary>
		/// Uses the same scheme with location_acceleration_boost and a 16-entry table clamped to 0
		/// to 15. Example: Samurai (acceleration 8, location 3, acceleration boost 2) at Lisbon
		/// with the performance boost active gives 8 + 1 + 2 = 11, an acceleration of 1.6.
		/// </summary>
		public float GetAcceleration()
		{
			float[] accels = {0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1.0f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 
				1.8f, 1.9f, 2.0f};

			int location_boost = 0;
			if(GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId).id == this.exclusive_location_id)
			{
				location_boost = this.location_acceleration_boost;
			}

			int selector = Mathf.Clamp(this.acceleration + ((GameState.Instance.performanceBoostTimer > 0.0f) ? 1 : 0) + location_boost, 0, accels.Length - 1);

			return accels[selector];
		}
	}

	public class Location
	{
		public int id;
		public string name;
		public string prefab_name;
		public string iap_id;
		public float rarity;
		public bool unlocked;
		/// <summary>
		/// Price text copied from the store by InitPrices; it reads "N/A" until then.
		/// </summary>
		public string price;

		public int highscore;
		public int flips;
		public float highestVert;

		public Location(int _id, string _name, string _prefab_name, string _iap_id, bool _unlocked, float _rarity)
		{
			this.id = _id;
			this.name = _name;
			this.prefab_name = _prefab_name;
			this.iap_id = _iap_id;
			this.unlocked = _unlocked;
			this.rarity = _rarity;
			this.price = "N/A";

			this.highscore = 0;
			this.flips = 0;
			this.highestVert = 0.0f;
		}
	}

	/// <summary>
	/// Pairs a store product id with the price text from AN_Product. InitPrices matches inapp_id
	/// against each item's iap_id.
	/// </summary>
	public class LocalizedPrice
	{
		public string inapp_id;
		public string price;

		public LocalizedPrice(string _inapp_id, string _price)
		{
			this.inapp_id = _inapp_id;
			this.price = _price;
		}
	}
}
