/// <summary>
/// 공용 상수
/// </summary>
public static class Const
{
    /// <summary>
    /// 서버 시간 문자열 포맷 (14자리)
    /// </summary>
    public const string TIME_14_FORMAT = "yyyyMMddHHmmss";

    /// <summary>
    /// 년,월,일,시,분,초 로 TIME_14_FORMAT 문자열을 만드는 포맷
    /// </summary>
    public const string TIME_FORMAT = "{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}";

    // 등급별 (Tier - 1) 아이콘 이름
    public static readonly string[] CardGradeFrame = { "card_frame_normal", "card_frame_rare", "card_frame_epic", "card_frame_legend" };
    public static readonly string[] LevelGradeBG = { "level_bg_normal", "level_bg_rare", "level_bg_epic", "level_bg_legend" };

    // 등급 이름 문자열 ID (Tier - 1)
    public static readonly int[] GradTextIds = { 16090001, 16090002, 16090003, 16090004 };

    // 상자 등급별 (ChestGrade - 1) 아이콘 이름
    public static readonly string[] ChestGradeIcons = { "icon_chest_wood", "icon_chest_silver", "icon_chest_gold", "icon_chest_hero" };

    // 1~3위 메달 아이콘 이름
    public static readonly string[] IconMedalNames = { "icon_medal_gold", "icon_medal_silver", "icon_medal_bronze" };

    // 상점 이벤트 라벨 (EventType - 1) : 할인, 보너스, 한정
    public static readonly string[] ShopEventTypeFmt = { "-{0}%", "+{0}", "LIMITED" };

    // 언어 선택 표시
    public const string LanguageKor = "한국어";
    public const string LanguageJpn = "日本語";
    public const string LanguageChSimplifi = "简体中文";
    public const string LanguageChTradition = "繁體中文";
    public const string LanguageRus = "Русский";
    public const string LanguageEng = "English";
}
