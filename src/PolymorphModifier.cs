/*
 * Swaps the bearer's config for another unit's tuning, chosen by "type", or for an inline "config"
 * object. It restores the saved config on end.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class PolymorphModifier : IModifier
{
	private JObject _oldConfig;

	public override void OnApply()
	{
		base.OnApply();

		_oldConfig = _unit.GetConfig();

		JObject data;
		var unitName = _config["type"];
		if (unitName != null) {
			data = BoardLogic.Instance.GetUnitTuning( (string)unitName );
		}
		else {
			data = _config[ "config" ] as JObject;
		}

		// If neither source yields data, the unit is left as it was, and OnEnd still re-applies
		// the saved config.
		if (data != null) {
			_unit.Polymorph( data );
		}
	}

	public override void OnEnd()
	{
		_unit.Polymorph( _oldConfig );
	}

	public override string GetText()
	{
		return "Polymorph";
	}
}
