/*
 * Holds one character row as plain public fields, which the table loader fills from JSON and which
 * can be copied on request. Each scalar starts at -1, -1f or an empty string, so a row built
 * without the loader reads as those values. The two upgrade lists start null.
 */
using System.Collections.Generic;

public class CharacterTableData
{
    public int CharacterID_ = -1;
	public string PrefabID_ = string.Empty;
    public int ViewType_ = -1;
    public int Label_ = -1;
    public int Type_ = -1;
    public int CharacterName_ = -1;
    public int CharacterDescription_ = -1;
    public int Tier_ = -1;
    public int Hp_ = -1;
    public float Speed_ = -1f;
    public int Primary_Name_ = -1;
    public int Primary_Description_ = -1;
	public string Primary_ShotID_ = string.Empty;
	public string Primary_BulletID_ = string.Empty;
    public float Primary_ReloadTime_ = -1f;
    /// <summary>
    /// Null until assigned. The loader gives each row a fresh list with one float per entry of the
    /// cell's JSON array text, so "[1.1,1.25]" gives two entries.
    /// </summary>
    public List< float > Primary_Upgrade_;
    public int Super_Name_ = -1;
    public int Super_Description_ = -1;
	public string Super_ShotID_ = string.Empty;
	public string Super_BulletID_ = string.Empty;
    public float Super_ReloadTime_ = -1f;
    public List< float > Super_Upgrade_;
	public string IconName_ = string.Empty;
    public int UI_SkillSubTitle_ = -1;
    public string UI_SkillBulletType_ = string.Empty;
    public int UI_BasicRange_ = -1;
    public int UI_SkillRange_ = -1;

	/// <summary>
	/// Copies each field in turn. The strings and numbers end up independent, but Primary_Upgrade_
	/// and Super_Upgrade_ are copied by reference. The clone and the original therefore share the
	/// same two lists, and adding to or editing either list shows through both objects.
	/// </summary>
	public CharacterTableData get_clone()
    {
		CharacterTableData new_data = new CharacterTableData();
		new_data.CharacterID_ = this.CharacterID_;
		new_data.PrefabID_ = this.PrefabID_;
		new_data.ViewType_ = this.ViewType_;
		new_data.Label_ = this.Label_;
		new_data.Type_ = this.Type_;
		new_data.CharacterName_ = this.CharacterName_;
		new_data.CharacterDescription_ = this.CharacterDescription_;
		new_data.Tier_ = this.Tier_;
		new_data.Hp_ = this.Hp_;
		new_data.Speed_ = this.Speed_;
		new_data.Primary_Name_ = this.Primary_Name_;
		new_data.Primary_Description_ = this.Primary_Description_;
		new_data.Primary_ShotID_ = this.Primary_ShotID_;
		new_data.Primary_BulletID_ = this.Primary_BulletID_;
		new_data.Primary_ReloadTime_ = this.Primary_ReloadTime_;
		new_data.Primary_Upgrade_ = this.Primary_Upgrade_;
		new_data.Super_Name_ = this.Super_Name_;
		new_data.Super_Description_ = this.Super_Description_;
		new_data.Super_ShotID_ = this.Super_ShotID_;
		new_data.Super_BulletID_ = this.Super_BulletID_;
		new_data.Super_ReloadTime_ = this.Super_ReloadTime_;
		new_data.Super_Upgrade_ = this.Super_Upgrade_;
		new_data.IconName_ = this.IconName_;
		new_data.UI_SkillSubTitle_ = this.UI_SkillSubTitle_;
		new_data.UI_SkillBulletType_ = this.UI_SkillBulletType_;
		new_data.UI_BasicRange_ = this.UI_BasicRange_;
		new_data.UI_SkillRange_ = this.UI_SkillRange_;
		return new_data;
    }
}
