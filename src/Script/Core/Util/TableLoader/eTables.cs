/// <summary>
/// 테이블 목록 (ConfigData.TABLE_NAMES 와 같은 순서)
/// </summary>
public enum eTables
{
    /// <summary>
    /// Members take values from 0 in order, so inserting one shifts every later value.
    /// </summary>
    kBattleMode,
    kBulletType,
    kChestCharacterRate,
    kCharacter,
    kCharacterUpgrade,
    kCommon,
    kChest,
    kClanAttendReward,
    kClanLevel,
    kEventReward,
    kEvent,
    kIngameReward,
    kLeagueReward,
    kLeague,
    kPackageItem,
    kPackageList,
    kPostMessage,
    kQuest,
    kQuestReward,
    kRandomNickname,
    kShop,
    kShotType,
    kTipMessage,
    kUserLevel,
    kResetTiming,
    kStringTable,
    /// <summary>
    /// Its value, 26, is the number of members above it.
    /// </summary>
    kMaxEnumState,
}
