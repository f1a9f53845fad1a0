/// <summary>
/// 재화 종류 (테이블의 ItemType / EntryFeeType)
/// </summary>
public enum eResType
{
    kCash = 2,
    kGold = 5,
    kJewel = 6,
}
