/// <summary>
/// 공용 상수
/// </summary>
public static class Const
{
    /// <summary>
    /// 서버 시간 문자열 포맷 (14자리)
    /// </summary>
    public const string TIME_14_FORMAT = "yyyyMMddHHmmss";
}
