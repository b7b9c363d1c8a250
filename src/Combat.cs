/*
 * Builds a JObject describing a battle: its map, a spawn point, and unit arrays stored under
 * two-digit ids taken from an incrementing counter.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Combat
{
	public Combat(string map)
	{
		_combat = new JObject();
		_combat["nextid"] = 0;
		_combat["map"] = map;
		_combat["units"] = new JObject();
		_combat["spawn"] = new JArray() { 6, 6 };
	}

	public string AddUnit(string unitType, int player, int level, int skillLevel, int x, int y)
	{
		var unitArr = new JArray()
		{
			unitType, player, level, skillLevel, x, y
		};

		var id = (int)_combat["nextid"];
		_combat["nextid"] = id + 1;
		// Ids are zero-padded, so 7 becomes "07", while 100 and above keep all their digits.
		var strId = String.Format("{0:00}", id);
		_combat[strId] = unitArr;
		return strId;
	}

	private JObject _combat;
}
