/*
 * Loads assets by name from Resources by putting the name into path_format_ ("ui/icon/{0}" with
 * "gold" gives "ui/icon/gold") and caches each result.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 이름으로 찾는 리소스 (처음 찾을 때 Resources 에서 읽어 둔다)
/// </summary>
public class ResourceDic<T> where T : Object
{
    readonly string path_format_;
    readonly Dictionary<string, T> cache_ = new Dictionary<string, T>();

    public ResourceDic(string _path_format)
    {
        path_format_ = _path_format;
    }

    public T this[string _name]
    {
        get
        {
            T res;
            if (!cache_.TryGetValue(_name, out res))
            {
                res = Resources.Load<T>(string.Format(path_format_, _name));
                // A failed load is cached as null too, so a missing asset is not loaded again.
                cache_[_name] = res;
            }
            return res;
        }
    }
}
