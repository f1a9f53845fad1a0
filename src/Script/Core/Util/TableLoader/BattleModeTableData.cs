/*
 * Holds one battle mode row as public fields, each starting at -1 or an empty string until
 * assigned, and get_clone returns a field-by-field copy.
 */
using MiniJSON;
using UnityEngine;

public class BattleModeTableData
{
    public int ModeID_ = -1;
    public string NameNotUse_ = string.Empty;
    public int ModeName_ = -1;
    public int ModeDescription_ = -1;
    public int BonusGold_ = -1;
    public string CriteriaTime_ = string.Empty;
    public int BonusGoldResetTerm_ = -1;
    public int EntryFeeType_ = -1;
    public int EntryFee_ = -1;
    public int EntryMemberCount_ = -1;
    public int PlayTimeType_ = -1;
    public int PlayTime_ = -1;
    public string ModeImage_ = string.Empty;
    /// <summary>
    /// The body is empty, so the field initializers above are the only defaults a new row gets.
    /// </summary>
    public BattleModeTableData()
    {
    }

    /// <summary>
    /// Every field is an int or an immutable string, so this shallow copy shares nothing mutable:
    /// changing the clone never alters the original.
    /// </summary>
    public BattleModeTableData get_clone()
    {
        BattleModeTableData clone = new BattleModeTableData();
        clone.ModeID_ = ModeID_;
        clone.NameNotUse_ = NameNotUse_;
        clone.ModeName_ = ModeName_;
        clone.ModeDescription_ = ModeDescription_;
        clone.BonusGold_ = BonusGold_;
        clone.CriteriaTime_ = CriteriaTime_;
        clone.BonusGoldResetTerm_ = BonusGoldResetTerm_;
        clone.EntryFeeType_ = EntryFeeType_;
        clone.EntryFee_ = EntryFee_;
        clone.EntryMemberCount_ = EntryMemberCount_;
        clone.PlayTimeType_ = PlayTimeType_;
        clone.PlayTime_ = PlayTime_;
        clone.ModeImage_ = ModeImage_;
        return clone;
    }
}
