/// <summary>
/// Holds one chest rate row of five integers, each -1 until set. get_clone copies all of them, and
/// since no field is a reference type the copy is fully independent.
/// </summary>
public class ChestCharacterRateTableData
{
    public int Seq_ = -1;
    public int ChestID_ = -1;
    public int ChestGrade_ = -1;
    public int CharacterID_ = -1;
    public int DropRate_ = -1;

	public ChestCharacterRateTableData get_clone()
    {
		ChestCharacterRateTableData new_data = new ChestCharacterRateTableData();
		new_data.Seq_ = this.Seq_;
		new_data.ChestID_ = this.ChestID_;
		new_data.ChestGrade_ = this.ChestGrade_;
		new_data.CharacterID_ = this.CharacterID_;
		new_data.DropRate_ = this.DropRate_;
		return new_data;
    }
}
