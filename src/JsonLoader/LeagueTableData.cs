/*
 * Plain row type for the league table. Its ints default to -1 and LeagueIcon_ to an empty string,
 * and get_clone copies all eight fields into a new instance.
 */
using UnityEngine;
using MiniJSON;

public class LeagueTableData
{
	public int LeagueID_ = -1; 
	/// <summary>
	/// Stored as an int, matching JSONLeagueTableJsonLoader.GetLeagueName.
	/// </summary>
	public int LeagueName_ = -1; 
	public int LeagueOrder_ = -1; 
	public int PromoteRank_ = -1; 
	public int DemoteRank_ = -1; 
	public int PromoteLeagueID_ = -1; 
	public int DemoteLeagueID_ = -1; 
	public string LeagueIcon_ = string.Empty; 

	public LeagueTableData()
	{
	}
	public LeagueTableData get_clone()
	{
		LeagueTableData res = new LeagueTableData();
		res.LeagueID_ = LeagueID_; 
		res.LeagueName_ = LeagueName_; 
		res.LeagueOrder_ = LeagueOrder_; 
		res.PromoteRank_ = PromoteRank_; 
		res.DemoteRank_ = DemoteRank_; 
		res.PromoteLeagueID_ = PromoteLeagueID_; 
		res.DemoteLeagueID_ = DemoteLeagueID_; 
		res.LeagueIcon_ = LeagueIcon_; 
		return res;
	}
}
