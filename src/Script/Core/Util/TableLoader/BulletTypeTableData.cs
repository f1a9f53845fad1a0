/*
 * Holds one bullet type row as public fields, and get_clone returns a field-by-field copy. Numeric
 * fields start at -1, flags at false and ids at an empty string.
 */
using MiniJSON;
using UnityEngine;

public class BulletTypeTableData
{
    public string BulletID_ = string.Empty;
    public int BulletType_ = -1;
    /// <summary>
    /// Flags default to false while the numeric fields beside them default to -1, so a row left
    /// unassigned reads with every flag off.
    /// </summary>
    public bool IsObstacleDestroy_ = false;
    public float AttackTerm_ = -1f;
    public float AttackDuration_ = -1f;
    public int BulletDamage_ = -1;
    public int BulletCure_ = -1;
    public float BulletRange_ = -1f;
    public bool IsRestrict_ = false;
    public float RestrictTime_ = -1f;
    public bool IsSpeedChange_ = false;
    public float SpeedChangeRate_ = -1f;
    public float SpeedChangeTime_ = -1f;
    public bool IsSummon_ = false;
    public int MaxSummon_ = -1;
    public string TurretID_ = string.Empty;
    public BulletTypeTableData()
    {
    }

    /// <summary>
    /// Every field is an int, float, bool or immutable string, so the copy shares no mutable state
    /// with this instance and either can be edited alone.
    /// </summary>
    public BulletTypeTableData get_clone()
    {
        BulletTypeTableData clone = new BulletTypeTableData();
        clone.BulletID_ = BulletID_;
        clone.BulletType_ = BulletType_;
        clone.IsObstacleDestroy_ = IsObstacleDestroy_;
        clone.AttackTerm_ = AttackTerm_;
        clone.AttackDuration_ = AttackDuration_;
        clone.BulletDamage_ = BulletDamage_;
        clone.BulletCure_ = BulletCure_;
        clone.BulletRange_ = BulletRange_;
        clone.IsRestrict_ = IsRestrict_;
        clone.RestrictTime_ = RestrictTime_;
        clone.IsSpeedChange_ = IsSpeedChange_;
        clone.SpeedChangeRate_ = SpeedChangeRate_;
        clone.SpeedChangeTime_ = SpeedChangeTime_;
        clone.IsSummon_ = IsSummon_;
        clone.MaxSummon_ = MaxSummon_;
        clone.TurretID_ = TurretID_;
        return clone;
    }
}
