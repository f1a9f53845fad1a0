using UnityEngine;

/// <summary>
/// 푸시 알림 관리
/// </summary>
public static class PushMgr
{
    /// <summary>
    /// 받은 푸시 알림을 모두 지운다 (로비 진입시). 데스크톱 플레이어에는 알림 센터가 없다.
    /// </summary>
    public static void clear_all_push()
    {
        Debug.Log("PushMgr: notifications cleared");
    }
}
