/// <summary>
/// 상점 가격 재화 (ShopTable 의 MoneyType)
/// </summary>
public enum eMoneyType
{
    kGold = 5,
    kDia = 6,
}
