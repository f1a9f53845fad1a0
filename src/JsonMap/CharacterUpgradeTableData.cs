/// <summary>
/// Holds one upgrade row: tier, level, two integer amounts and a float HP value, each -1 or -1f
/// until set. get_clone copies all five value fields, so the copy shares nothing with the original.
/// </summary>
public class CharacterUpgradeTableData
{
    public int Tier_ = -1;
    public int Level_ = -1;
    public int Upgrade_Gold_ = -1;
    public int Upgrade_HeroStone_ = -1;
    public float Upgrade_HP_ = -1f;

	public CharacterUpgradeTableData get_clone()
    {
		CharacterUpgradeTableData new_data = new CharacterUpgradeTableData();
		new_data.Tier_ = this.Tier_;
		new_data.Level_ = this.Level_;
		new_data.Upgrade_Gold_ = this.Upgrade_Gold_;
		new_data.Upgrade_HeroStone_ = this.Upgrade_HeroStone_;
		new_data.Upgrade_HP_ = this.Upgrade_HP_;
		return new_data;
    }
}
