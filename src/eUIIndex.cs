/// <summary>
/// 로비 UI 순서 (OutGameMgr_Temp 의 ui_list_ 순서)
/// </summary>
public enum eUIIndex
{
    /// <summary>
    /// kProfile is 0; reordering or inserting members shifts every later index into ui_list_.
    /// </summary>
    kProfile,
    kLeague,
    kSetting,
    kCharacter,
    kShop,
    kSocial,
    kRanking,
    kBattleModes,
}
