using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SocketIO;

/// <summary>
/// 서버 통신 관리 (웹 API, 테이블/설정 다운로드). 씬 전환에도 유지된다.
/// </summary>
public class ServerConnectMgr : MonoBehaviour
{
    /// <summary>
    /// Each attempt waits at most 20 s. With one retry a request makes at most two attempts, so the
    /// callback can fire after about 40 s.
    /// </summary>
    const float NET_TIME_OUT = 20.0f;
    const int NET_RETRY_COUNT = 1;

    static ServerConnectMgr inst_ = null;

    /// <summary>
    /// 개발 서버 로그인 여부
    /// </summary>
    public bool LoginDEV = false;

    /// <summary>
    /// 개발용 슈퍼 계정
    /// </summary>
    public bool SuperDev = false;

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

    #region 소켓 (실시간 대전)
    /// <summary>
    /// 대전방 유저 정보
    /// </summary>
    public class RoomUserInfo
    {
        public string gsn;
        public string nick;
        public string country;
        public string chr;
        public int lv_hp;
        public int lv_pr;
        public int lv_sp;
    }

    /// <summary>
    /// 대전에서의 내 gsn (싱글 게임이면 비어있다)
    /// </summary>
    public string UserGsn = string.Empty;
    public string NowRoomID = string.Empty;
    public int NowMapIdx = 0;
    public bool isTeamA = false;
    public bool LastGameWin = false;
    public List<string> List_RoomUserGsn = new List<string>();
    public List<string> List_AllinceUserGsn = new List<string>();
    public Dictionary<string, RoomUserInfo> Dic_RoomUserInfo = new Dictionary<string, RoomUserInfo>();

    /// <summary>
    /// 소켓 연결 시작 / 연결 완료
    /// </summary>
    public bool isConnectSIO { get; private set; }
    public bool isLoginSIO { get; private set; }

    SocketIOComponent socket_ = null;
    #endregion

    /// <summary>
    /// Created on first access on a new GameObject that is kept across scene loads.
    /// </summary>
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

    /// <summary>
    /// The callback gets (false, null) after the final failed attempt, or (true, parsed body) on
    /// HTTP success. The "result" field is not checked here; callers do that.
    /// </summary>
    IEnumerator request(string _url, Dictionary<string, object> _params, Action<bool, JSONObject> _callback)
    {
        WWW www = null;
        for (int tried = 0; ; ++tried)
        {
            www = send(_url, _params);
            float time_out = Time.realtimeSinceStartup + NET_TIME_OUT;
            // The timeout is measured in real time, so it is unaffected by timeScale.
            while (false == www.isDone && Time.realtimeSinceStartup < time_out)
                yield return null;

            if (www.isDone && string.IsNullOrEmpty(www.error))
                break;

            Debug.LogErrorFormat("NetRequest Error! {0} : {1}", _url, www.isDone ? www.error : "time out");
            www.Dispose();
            // tried is 0 on the first attempt, so with NET_RETRY_COUNT 1 the second failure ends
            // the loop. When net_retry_ is false, the first failure ends it.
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

    #region 소켓
    public void SIO_Connect()
    {
        if (null == socket_)
            create_socket();
        // The URL is rebuilt on every connect from the current IP and port fields.
        socket_.url = string.Format("http://{0}:{1}", SocketServerIP, SocketServerPort);
        // isConnectSIO means a connect was started. isLoginSIO becomes true only on the "open"
        // event.
        isConnectSIO = true;
        socket_.Connect();
    }

    public void SIO_Close()
    {
        if (null != socket_)
            socket_.Close();
        isConnectSIO = false;
        isLoginSIO = false;
        NowRoomID = string.Empty;
    }

    public void SIO_AddListener(string _ev, Action<SocketIOEvent> _callback)
    {
        if (null == socket_)
            create_socket();
        socket_.On(_ev, _callback);
    }

    public void SIO_RemoveListener(string _ev, Action<SocketIOEvent> _callback)
    {
        if (null != socket_)
            socket_.Off(_ev, _callback);
    }

    public void SIO_SendEvent(string _ev, JSONObject _data)
    {
        // Events before "open" are dropped, not queued.
        if (false == isLoginSIO)
        {
            Debug.LogWarningFormat("SIO not connected - {0}", _ev);
            return;
        }
        socket_.Emit(_ev, _data);
    }

    /// <summary>
    /// 대전방 안에서만 보내는 이벤트 (HIPASS, HISYNC)
    /// </summary>
    public void SIO_SendInGameEvent(string _ev, JSONObject _data)
    {
        // Outside a room these events are silently dropped.
        if (string.IsNullOrEmpty(NowRoomID))
            return;
        SIO_SendEvent(_ev, _data);
    }

    void create_socket()
    {
        socket_ = gameObject.AddComponent<SocketIOComponent>();
        socket_.On("open", on_sio_open);
        socket_.On("disconnect", on_sio_close);
        // An error is handled like a disconnect, clearing both flags.
        socket_.On("error", on_sio_close);
    }

    void on_sio_open(SocketIOEvent _ev)
    {
        isLoginSIO = true;
    }

    void on_sio_close(SocketIOEvent _ev)
    {
        isConnectSIO = false;
        isLoginSIO = false;
    }
    #endregion

    /// <summary>
    /// No params sends a GET; otherwise a POST form whose values are ToString()'d, with null sent
    /// as an empty field.
    /// </summary>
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
