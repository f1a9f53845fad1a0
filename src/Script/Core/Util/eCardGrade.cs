/// <summary>
/// 카드(영웅) 등급 : 테이블 Tier - 1
/// </summary>
public enum eCardGrade
{
    kError = -1,
    kNormal,
    kRare,
    kEpic,
    kLegend,
}
