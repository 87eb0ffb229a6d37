/*
 * Looks up string settings by group and key in a fixed in-memory table. A lookup that misses
 * returns an empty string and logs the group and key.
 */
using System.Collections.Generic;

public class ConfigsManager : Singleton<ConfigsManager>
{
	// group -> key -> value; "ach": the Google Play achievement ids of the game
	private static readonly Dictionary<string, Dictionary<string, string>> configs = new Dictionary<string, Dictionary<string, string>>
	{
		{ "ach", new Dictionary<string, string>
			{
				{ "ACH_APPRENTICE_MAGICIAN", "achievement_apprentice_magician" },
				{ "ACH_WIZARD", "achievement_wizard" },
				{ "ACH_GIMME_MORE", "achievement_gimme_more" },
				{ "ACH_KEEPEM_COMING", "achievement_keepem_coming" },
				{ "ACH_SHOW_THEM_ALL", "achievement_show_them_all" },
				{ "ACH_MATER_OF_CHAOS", "achievement_mater_of_chaos" },
				{ "ACH_INDECISIVE", "achievement_indecisive" },
				{ "ACH_INDECISIVE_SQUARED", "achievement_indecisive_squared" },
				{ "ACH_PIECEOCAKE", "achievement_pieceocake" },
				{ "ACH_GAMBLER", "achievement_gambler" },
				{ "ACH_THE_GENEROUS_ONE", "achievement_the_generous_one" },
				{ "ACH_GREAT_START", "achievement_great_start" },
				{ "ACH_AIMING_HIGH", "achievement_aiming_high" },
				{ "ACH_PRO", "achievement_pro" },
				{ "ACH_FLAWLESS", "achievement_flawless" },
				{ "ACH_CARPE_DIEM", "achievement_carpe_diem" },
				{ "ACH_LOCKPICKER", "achievement_lockpicker" },
				{ "ACH_PSYCHIC", "achievement_psychic" },
				{ "ACH_TILE_BREAKER", "achievement_tile_breaker" },
				{ "ACH_SPECIALIST", "achievement_specialist" },
				{ "ACH_RIDDLE_MASTER", "achievement_riddle_master" },
				{ "ACH_WITTY", "achievement_witty" },
				{ "ACH_EXPERT", "achievement_expert" },
				{ "ACH_EINSTEIN", "achievement_einstein" },
				{ "ACH_THE_SMART_ONE", "achievement_the_smart_one" },
				{ "ACH_TWICE_THE_SMART_ONE", "achievement_twice_the_smart_one" },
				{ "ACH_THE_WISE_ONE", "achievement_the_wise_one" },
				{ "ACH_INVINCIBLE", "achievement_invincible" },
				{ "ACH_MISSION_IMPOSSIBLE", "achievement_mission_impossible" },
				{ "ACH_IMMORTAL", "achievement_immortal" },
			}
		}
	};
	
	/// <summary>
	/// Protected so callers go through Singleton&lt;ConfigsManager&gt;.Instance, which finds or
	/// creates the one component.
	/// </summary>
	protected ConfigsManager()
	{
	}
	
	/// <summary>
	/// Takes the key before the group. For example, GetValue("ACH_WIZARD", "ach") returns
	/// "achievement_wizard", while GetValue("ACH_WIZARD", "x") logs "no x/ACH_WIZARD" and returns
	/// an empty string.
	/// </summary>
	public string GetValue(string key, string group)
	{
		try
		{
			Dictionary<string, string> values;
			string value;
			// The inner lookup runs only when the group exists. A null group or key makes
			// Dictionary.TryGetValue throw, and the catch below turns that into the "dropped"
			// warning and an empty result.
			if (configs.TryGetValue(group, out values) && values.TryGetValue(key, out value))
			{
				return value;
			}
			Logging.LogWarning("[ConfigsManager] no " + group + "/" + key);
		}
		catch
		{
			Logging.LogWarning("[ConfigsManager] GetValue dropped");
		}
		// Every failed path ends here, so callers never get null back.
		return string.Empty;
	}
}
