using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 서버 통신 관리 (웹 API, 테이블/설정 다운로드). 씬 전환에도 유지된다.
/// </summary>
public class ServerConnectMgr : MonoBehaviour
{
    const float NET_TIME_OUT = 20.0f;
    const int NET_RETRY_COUNT = 1;

    static ServerConnectMgr inst_ = null;

    /// <summary>
    /// 개발 서버 로그인 여부
    /// </summary>
    public bool LoginDEV = false;
    public bool RenreNo = false;

    /// <summary>
    /// 웹 API 주소 (config 의 api)
    /// </summary>
    public string WEB_API_URL = string.Empty;

    /// <summary>
    /// 소켓 서버 (config 의 host / port)
    /// </summary>
    public string SocketServerIP = string.Empty;
    public string SocketServerPort = string.Empty;

    /// <summary>
    /// 로그인 응답의 국가코드
    /// </summary>
    public string CountryCode = string.Empty;

    /// <summary>
    /// 통신 실패시 재시도 여부
    /// </summary>
    bool net_retry_ = true;

    public static ServerConnectMgr Instance
    {
        get
        {
            if (null == inst_)
            {
                GameObject go = new GameObject("ServerConnectMgr");
                DontDestroyOnLoad(go);
                inst_ = go.AddComponent<ServerConnectMgr>();
            }
            return inst_;
        }
    }

    public void InitMgr()
    {
        net_retry_ = true;
    }

    /// <summary>
    /// 통신 실패시 재시도 할지 설정
    /// </summary>
    public void NetRequestRetry(bool _retry)
    {
        net_retry_ = _retry;
    }

    /// <summary>
    /// 웹 API 요청 : 요청 필드를 WEB_API_URL 로 보내고, 성공 여부와 응답 json 을 돌려준다.
    /// </summary>
    public void WebAPI(Dictionary<string, object> _params, Action<bool, JSONObject> _callback)
    {
        NetRequestUrl(WEB_API_URL, _params, _callback);
    }

    /// <summary>
    /// url 요청 (_params 가 있으면 POST 로 필드 전송)
    /// </summary>
    public void NetRequestUrl(string _url, Dictionary<string, object> _params, Action<bool, JSONObject> _callback)
    {
        StartCoroutine(request(_url, _params, _callback));
    }

    IEnumerator request(string _url, Dictionary<string, object> _params, Action<bool, JSONObject> _callback)
    {
        WWW www = null;
        for (int tried = 0; ; ++tried)
        {
            www = send(_url, _params);
            float time_out = Time.realtimeSinceStartup + NET_TIME_OUT;
            while (false == www.isDone && Time.realtimeSinceStartup < time_out)
                yield return null;

            if (www.isDone && string.IsNullOrEmpty(www.error))
                break;

            Debug.LogErrorFormat("NetRequest Error! {0} : {1}", _url, www.isDone ? www.error : "time out");
            if (false == net_retry_ || NET_RETRY_COUNT <= tried)
            {
                _callback(false, null);
                yield break;
            }
        }

        JSONObject resp = JSONObject.Create(www.text);
        www.Dispose();
        _callback(true, resp);
    }

    static WWW send(string _url, Dictionary<string, object> _params)
    {
        if (null == _params)
            return new WWW(_url);

        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, object> param in _params)
            form.AddField(param.Key, null == param.Value ? string.Empty : param.Value.ToString());
        return new WWW(_url, form);
    }
}
