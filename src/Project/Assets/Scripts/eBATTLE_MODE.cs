/// <summary>
/// 배틀 모드 (BattleModeTable 의 ModeID)
/// </summary>
public enum eBATTLE_MODE
{
    kJewel = 1,
    kDefence = 2,
    kBattleRoyal = 3,
}
