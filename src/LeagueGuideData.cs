/*
 * Shows one localized guide line about league promotion, maintenance or the result, and moves
 * itself under a given parent: clear hides it there, set_parent shows it. The setters format a
 * rank or a localized league name into a localized template.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueGuideData : MonoBehaviour
{
	/// <summary>
	/// The CNT templates take a rank as their format argument; the EXPECT texts are shown
	/// unformatted.
	/// </summary>
	private const int STR_ID_PROMOTE_CNT = 9010005;
	private const int STR_ID_MAINTAINE_CNT = 9010006;

	private const int STR_ID_PROMOTE_EXPECT = 9010025;
	private const int STR_ID_MAINTAINE_EXPECT = 9010026;

	[SerializeField]
	private Text txt_guide_str_;

	public void clear(Transform _parent)
	{
		this.transform.SetParent(_parent);
		this.gameObject.SetActive(false);
	}

	public void set_parent(Transform _parent)
	{
		this.transform.SetParent(_parent);
		this.gameObject.SetActive(true);
	}

	public void set_promote_guide(int _objective_rank)
	{
		// A positive rank fills the count template, e.g. 3 goes into its placeholder; zero or
		// negative shows the expect text.
		if (0 < _objective_rank)
		{
			string _temp_str = JsonTableMgr.inst_.get_localize_str(STR_ID_PROMOTE_CNT, SystemLanguage.Unknown);
			txt_guide_str_.text = string.Format(_temp_str, _objective_rank);
		}
		else
		{
			txt_guide_str_.text = JsonTableMgr.inst_.get_localize_str(STR_ID_PROMOTE_EXPECT, SystemLanguage.Unknown); ;
		}
	}

	public void set_maintaine_guide(int _objective_rank)
	{
		if (0 < _objective_rank)
		{
			string _temp_str = JsonTableMgr.inst_.get_localize_str(STR_ID_MAINTAINE_CNT, SystemLanguage.Unknown);
			txt_guide_str_.text = string.Format(_temp_str, _objective_rank);
		}
		else
		{
			txt_guide_str_.text = JsonTableMgr.inst_.get_localize_str(STR_ID_MAINTAINE_EXPECT, SystemLanguage.Unknown);
		}
	}

	public void set_promote_result(int _cur_league_name_id)
	{
		string _temp_str = JsonTableMgr.inst_.get_localize_str(9010015, SystemLanguage.Unknown);
		// The league name is localized from its ID first, then placed into the result template.
		txt_guide_str_.text = string.Format(_temp_str, JsonTableMgr.inst_.get_localize_str(_cur_league_name_id, SystemLanguage.Unknown));
	}

	public void set_demoted_result(int _next_league_name_id)
	{
		string _temp_str = JsonTableMgr.inst_.get_localize_str(9010017, SystemLanguage.Unknown);
		// Same pattern as set_promote_result with a different template.
		txt_guide_str_.text = string.Format(_temp_str, JsonTableMgr.inst_.get_localize_str(_next_league_name_id, SystemLanguage.Unknown));
	}

	public bool is_active()
	{
		// activeSelf reports only this object's own flag, not whether its parents are active.
		return this.gameObject.activeSelf;
	}
}
