/*
 * PK game properties: each game id carries room, player and master player lists of key-value
 * pairs, and GetGameProperties finds them for one game. GameTypeData ties an index to a game type
 * and a list of game types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PKGamePropertiesData
{
	[Serializable]
	public class PKGameCommonProperties
	{
		public List<Property> room_Properties;
		public List<Property> player_Properties;
	}

	[Serializable]
	public class PKGameProperties
	{
		public string game_id;
		public List<Property> room_properties;
		public List<Property> player_properties;
		public List<Property> master_player_properties;
	}

	[Serializable]
	public class Property
	{
		public string key;
		public string value;
	}

	public List<PKGameProperties> PKGamePropertiesList;

	/// <summary>
	/// Uses the try pattern: it returns true with the first entry whose game_id matches; a null or
	/// empty list, or no match, returns false with the out value left null.
	/// </summary>
	public bool GetGameProperties(string gameid, out PKGameProperties gameProperties)
	{
		gameProperties = null;
		if (PKGamePropertiesList != null && PKGamePropertiesList.Count > 0)
		{
			foreach (var properties in PKGamePropertiesList)
			{
				if (gameid == properties.game_id)
				{
					gameProperties = properties;
					return true;
				}
			}
		}
		return false;
	}
}

public class GameTypeData
{
	public string index;
	public GameType gameType;
	public List<GameType> panGameTypes;
}
