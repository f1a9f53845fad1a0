using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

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

    static string binary_path(string _file_name)
    {
        return string.Format("{0}/{1}.bytes", Application.persistentDataPath, _file_name);
    }
}
