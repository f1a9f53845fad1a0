/// <summary>
/// 상점 분류 (ShopTable 의 Category)
/// </summary>
public enum eShopCategory
{
    kPackage = 1,
    kJewel,
    kGold,
    kChest,
    kCharacter,
    kNickChange,
    kShopRefresh,
}
