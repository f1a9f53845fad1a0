/// <summary>
/// 앱 공용 정의
/// </summary>
public static class AppDefine
{
    /// <summary>
    /// 캐릭터 테이블 정보와 강화 레벨
    /// </summary>
    public class UserChrInfo
    {
        public CharacterTableData chrInfo;
        public ShotTypeTableData shotInfo;
        public BulletTypeTableData bulletInfo;
        public ShotTypeTableData skill_shotInfo;
        public BulletTypeTableData skill_bulletInfo;
        public int lv_hp;
        public int lv_shot;
        public int lv_skill;
    }
}
