/// <summary>
/// 시스템 메시지 버튼 구성
/// </summary>
public enum MsgTy
{
    /// <summary>
    /// Value 1; OutGameMgr_Temp casts the literal 1 to MsgTy, so keep this order.
    /// </summary>
    kOK,
    kYesNo,
    kSyncAccount,
    kWait,
}
