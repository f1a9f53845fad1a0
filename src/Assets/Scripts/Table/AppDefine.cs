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

        // 강화 레벨을 적용한 공격력 / 회복력
        public float nowAtkPower { get { return bulletInfo.BulletDamage_ * upgrade_rate(chrInfo.Primary_Upgrade_, lv_shot); } }
        /// <summary>
        /// Skill powers scale with Super_Upgrade_ and lv_skill, while the plain attack and cure
        /// scale with Primary_Upgrade_ and lv_shot.
        /// </summary>
        public float nowSkillPower { get { return skill_bulletInfo.BulletDamage_ * upgrade_rate(chrInfo.Super_Upgrade_, lv_skill); } }
        public float nowCurePower { get { return bulletInfo.BulletCure_ * upgrade_rate(chrInfo.Primary_Upgrade_, lv_shot); } }
        public float nowSkillCurePower { get { return skill_bulletInfo.BulletCure_ * upgrade_rate(chrInfo.Super_Upgrade_, lv_skill); } }

        /// <summary>
        /// Turns a percent entry into a multiplier: with _upgrade {100, 110, 125} and _lv 2 the
        /// result is 125 / 100 = 1.25.
        /// </summary>
        static float upgrade_rate(System.Collections.Generic.List<float> _upgrade, int _lv)
        {
            // A null or empty table leaves the power as it is (factor 1).
            if (null == _upgrade || 0 == _upgrade.Count)
                return 1.0f;
            // The level is clamped into the list, so -1 reads entry 0 and a level past the end
            // reads the last entry.
            return _upgrade[System.Math.Min(System.Math.Max(_lv, 0), _upgrade.Count - 1)] / 100.0f;
        }
    }
}
