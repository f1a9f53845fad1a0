using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 앱 공용 유틸
/// </summary>
public static class AppUtil
{
    /// <summary>
    /// 서버 시간 문자열 포맷 (한국)
    /// </summary>
    public static readonly CultureInfo KR_Format = new CultureInfo("ko-KR");

    /// <summary>
    /// persistentDataPath/{_file_name}.bytes 에 문자열을 저장
    /// </summary>
    public static void SaveBinaryFile(string _data, string _file_name)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        using (FileStream file = File.Create(binary_path(_file_name)))
            formatter.Serialize(file, _data);
    }

    /// <summary>
    /// SaveBinaryFile 로 저장한 문자열을 읽음 (없으면 null)
    /// </summary>
    public static object LoadBinaryData(string _file_name)
    {
        string path = binary_path(_file_name);
        if (!File.Exists(path))
            return null;

        using (FileStream file = File.OpenRead(path))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new StringOnlyBinder();
            return formatter.Deserialize(file);
        }
    }

    public static string RemoveCharacterFromString(string _str, char _remove)
    {
        if (string.IsNullOrEmpty(_str))
            return _str;
        return _str.Replace(_remove.ToString(), string.Empty);
    }

    /// <summary>
    /// 14자리 시간 문자열(Const.TIME_14_FORMAT)까지 남은 시간 (_is_utc : UTC 기준 시간)
    /// </summary>
    public static TimeSpan GetRemainTimeSpan(string _time, bool _is_utc = false)
    {
        DateTime target;
        if (!DateTime.TryParseExact(_time, Const.TIME_14_FORMAT, KR_Format, DateTimeStyles.None, out target))
            return TimeSpan.Zero;
        return target - (_is_utc ? DateTime.UtcNow : DateTime.Now);
    }

    /// <summary>
    /// 분석 이벤트 기록
    /// </summary>
    public static void AppLog(string _event, string _param, string _value)
    {
        if (string.IsNullOrEmpty(_param))
            TORREREN_AppHelper.Instance.FA_LogEvent(_event);
        else
            TORREREN_AppHelper.Instance.FA_LogEvent(_event, _param, _value);
    }

    /// <summary>
    /// 앱 재시작 : 인트로 씬부터 다시 시작
    /// </summary>
    public static void RestartApplication()
    {
        SceneManager.LoadScene("IntroScene");
    }

    static string binary_path(string _file_name)
    {
        return string.Format("{0}/{1}.bytes", Application.persistentDataPath, _file_name);
    }
}
