/// <summary>
/// 팀 대전 결과 (OurTeamResult, 3 은 무승부)
/// </summary>
public enum GameResultType
{
    /// <summary>
    /// Values start at 1, so a default 0 matches no member.
    /// </summary>
    WIN = 1,
    LOSE = 2,
}
