/*
 * Defines the location catalogue and stores each location's unlock state and best results
 * (highscore, flips, highest vert) in EncryptedPlayerPrefs under "lo" plus list-index keys.
 * Loading matches saved ids against the list from InitLocations. Lookups go by id or purchase id,
 * and GetRandomLockedLocation picks among locked locations with equal odds.
 */
using UnityEngine;
using System;

public partial class Data
{
	/// <summary>
	/// List order differs from id order (id 1 is fourth), so list positions and ids do not line up.
	/// Loading, lookups and Board's boost checks all go by id.
	/// </summary>
	public void InitLocations()
	{
		locations.Add(new Location(0, "Miami", "LosAngelesHolder", "flipskater.iap.location01", true, 0.1f));
		locations.Add(new Location(2, "Copacabana", "RioDeJaneiroHolder", "flipskater.iap.location03", false, 0.1f));
		locations.Add(new Location(3, "Lisbon", "LisbonHolder", "flipskater.iap.location04", false, 0.1f));
		locations.Add(new Location(1, "Lake Baikal", "LakeBaikalHolder", "flipskater.iap.location02", false, 0.1f));
		locations.Add(new Location(4, "Grand Canyon", "GCanyonHolder", "flipskater.iap.location05", false, 0.1f));
	}

	/// <summary>
	/// The selected location is stored by id. highestVert is the only float value and uses
	/// SetFloat.
	/// </summary>
	public void SaveLocations()
	{
		EncryptedPlayerPrefs.SetInt("selectedLocationId", this.selectedLocationId);

		for(int i = 0; i < locations.Count; i++)
		{
			EncryptedPlayerPrefs.SetInt("lo" + i + "id", locations[i].id);
			EncryptedPlayerPrefs.SetInt("lo" + i + "unlocked", locations[i].unlocked ? 1 : 0);
			EncryptedPlayerPrefs.SetInt("lo" + i + "highscore", locations[i].highscore);
			EncryptedPlayerPrefs.SetInt("lo" + i + "flips", locations[i].flips);

			EncryptedPlayerPrefs.SetFloat("lo" + i + "highestVert", locations[i].highestVert);
		}
	}

	public void LoadLocations()
	{
		selectedLocationId = EncryptedPlayerPrefs.GetInt("selectedLocationId", 0);

		for(int i = 0; i < locations.Count; i++)
		{
			int savedId = -1;

			if(EncryptedPlayerPrefs.HasKey("lo" + i + "id"))
			{
				savedId = EncryptedPlayerPrefs.GetInt("lo" + i + "id", -1);
			}

			if(savedId >= 0)
			{
				for(int k = 0; k < locations.Count; k++)
				{
					if(locations[k].id == savedId)
					{
						if(EncryptedPlayerPrefs.HasKey("lo" + i + "unlocked"))
						{
							// Because this uses |=, stored data can unlock a location but cannot
							// re-lock one that InitLocations created unlocked. Boards, characters
							// and tricks use plain assignment instead.
							locations[k].unlocked |= EncryptedPlayerPrefs.GetInt("lo" + i + "unlocked", 0) == 1;
						}

						if(EncryptedPlayerPrefs.HasKey("lo" + i + "highscore"))
						{
							locations[k].highscore = EncryptedPlayerPrefs.GetInt("lo" + i + "highscore", 0);
						}

						if(EncryptedPlayerPrefs.HasKey("lo" + i + "flips"))
						{
							locations[k].flips = EncryptedPlayerPrefs.GetInt("lo" + i + "flips", 0);
						}

						if(EncryptedPlayerPrefs.HasKey("lo" + i + "highestVert"))
						{
							locations[k].highestVert = EncryptedPlayerPrefs.GetFloat("lo" + i + "highestVert", 0.0f);
						}
						break;
					}
				}
			}

		}
	}

	public void LoadLocationsCloud()
	{

	}

	public Location GetLocation(string _iap_id)
	{
		for(int i = 0; i < locations.Count; i++)
		{
			if(locations[i].iap_id.Equals(_iap_id))
			{
				return locations[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Board.GetMaxSpeed and GetAcceleration call this with selectedLocationId and use the result
	/// without a null check.
	/// </summary>
	public Location GetLocation(int _id)
	{
		for(int i = 0; i < locations.Count; i++)
		{
			if(locations[i].id == _id)
			{
				return locations[i];
			}
		}

		return null;
	}

	public int GetLockedLocationCount()
	{
		int c = 0;
		for(int i = 0; i < locations.Count; i++)
		{
			if(!locations[i].unlocked) c++;
		}

		return c;
	}

	/// <summary>
	/// Returns the purchase id of one locked location picked with equal odds, or null when every
	/// location is unlocked.
	/// </summary>
	public string GetRandomLockedLocation()
	{
		int total = GetLockedLocationCount();
		int choosen = UnityEngine.Random.Range(0, total);
		int current = 0;

		for(int i = 0; i < locations.Count; i++)
		{
			if(!locations[i].unlocked)
			{
				if(current == choosen)
				{
					return locations[i].iap_id;
				}
				current++;
			}
		}

		return null;
	}
}
