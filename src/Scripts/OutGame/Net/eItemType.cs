/// <summary>
/// 보상/상품 아이템 종류 (테이블의 ItemType)
/// </summary>
public enum eItemType
{
    kError = -1,
    kCharacter = 1,
    kChest = 2,
    kGold = 5,
    kJewel = 6,
}
