using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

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
    /// 재시작 / 종료 처리 씬 (QuitMgr)
    /// </summary>
    const string QUIT_SCENE = "QuitScene";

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
    public static TimeSpan GetRemainTimeSpan(string _time, bool _is_utc = true)
    {
        DateTime target;
        if (!DateTime.TryParseExact(_time, Const.TIME_14_FORMAT, KR_Format, DateTimeStyles.None, out target))
            return TimeSpan.Zero;
        return target - (_is_utc ? DateTime.UtcNow : DateTime.Now);
    }

    /// <summary>
    /// 프리팹을 _parent 아래에 만든다
    /// </summary>
    public static GameObject LoadUI(Transform _parent, string _prefab_path)
    {
        GameObject prefab = Resources.Load(_prefab_path) as GameObject;
        if (null == prefab)
        {
            Debug.LogErrorFormat("UI Prefab Not Found! - {0}", _prefab_path);
            return null;
        }
        return UnityEngine.Object.Instantiate(prefab, _parent);
    }

    /// <summary>
    /// 프리팹을 _parent 아래에 만들고 T 컴포넌트를 돌려준다
    /// </summary>
    public static T LoadUI<T>(Transform _parent, string _prefab_path) where T : Component
    {
        GameObject obj = LoadUI(_parent, _prefab_path);
        return null == obj ? null : obj.GetComponent<T>();
    }

    /// <summary>
    /// 게이지를 _cur / _max 로 채운다
    /// </summary>
    public static void SetSliderValue(Slider _slider, float _cur, float _max)
    {
        _slider.value = (0 >= _max) ? 0.0f : Mathf.Clamp01(_cur / _max);
    }

    /// <summary>
    /// 닉네임 등 입력에 SQL 구문 문자가 있는지
    /// </summary>
    public static bool check_sql_injection(string _text)
    {
        return Regex.IsMatch(_text, @"['"";\\]|--|/\*|\*/|\b(select|insert|update|delete|drop|union|exec)\b", RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// 홈 버튼 : 종료 씬(QuitMgr)을 거쳐 앱을 내린다
    /// </summary>
    public static void HomeButtonClick(bool _exit)
    {
        SceneManager.LoadScene(QUIT_SCENE);
    }

    /// <summary>
    /// 분석 이벤트 기록
    /// </summary>
    public static void AppLog(string _event, string _param = "", string _value = "")
    {
        if (string.IsNullOrEmpty(_param))
            TORREREN_AppHelper.Instance.FA_LogEvent(_event);
        else
            TORREREN_AppHelper.Instance.FA_LogEvent(_event, _param, _value);
    }

    /// <summary>
    /// 앱 재시작 : 종료 씬(QuitMgr)이 매니저들을 정리하고 인트로 씬부터 다시 시작한다
    /// </summary>
    public static void RestartApplication()
    {
        PlayerPrefs.SetInt("RESTARTGAME", 1);
        PlayerPrefs.Save();
        SceneManager.LoadScene(QUIT_SCENE);
    }

    /// <summary>
    /// 분석 이벤트 기록 (값 두개)
    /// </summary>
    public static void AppLog(string _event, string _param, int _value, string _param2, int _value2)
    {
        TORREREN_AppHelper.Instance.FA_LogEvent(_event, _param, _value.ToString());
        TORREREN_AppHelper.Instance.FA_LogEvent(_event, _param2, _value2.ToString());
    }

    static string binary_path(string _file_name)
    {
        return string.Format("{0}/{1}.bytes", Application.persistentDataPath, _file_name);
    }
}
