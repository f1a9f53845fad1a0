using UnityEngine;

/// <summary>
/// 맵 툴 : 편집하는 맵의 크기 (InGameMgr_MapTool 이 월드 범위로 쓴다)
/// </summary>
public class MapToolMgr : MonoBehaviour
{
    public Vector2 MapSize = new Vector2(20f, 20f);
}
