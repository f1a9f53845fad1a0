using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIShop : CtrUiPan
{
    /// <summary>
    /// Scroll target for the next Update. kError means nothing is pending. kTop has no case there,
    /// so it moves the content to the origin.
    /// </summary>
    public enum ePOS_TYPE
    {
        kError = 0,
        kTop,
        kGold,
        kJewel,
        kToday,
    }

    #region Const.
    private const int MSG_BUY_COMPLETE_ID = 15030009; // 구매가 완료되었습니다.
    private const string PACKAGE_PREFAB_PATH = "prefab/out_ui/package/{0}";
    private const float TOP_HEIGHT = 60f; // 캔버스 스케일링이 내부에서 다르게 되고 있어 100%로 맞추고 각 UI에 픽셀을 조정해 준다.
    #endregion

    #region Variable.
    [SerializeField]
    private RectTransform contents_ = null;

    // 패키지 상품이 여기 등장합니다.
    [SerializeField]
    private Transform package_root_ = null;

    // 금일 특가 그룹.
    [SerializeField]
    private ShopTodayGroup today_ = null;

    // 영웅 상자 그룹.
    [SerializeField]
    private ShopChestGroup chest_ = null;

    // 젬&캐시 그룹.
    [SerializeField]
    private ShopJewelGroup jewel_ = null;

    // 골드 그룹.
    [SerializeField]
    private ShopGoldGroup gold_ = null;

    // 출금 신청 설명.
    [SerializeField]
    private GameObject withdral_desc_ = null;

    // 하단 UI.
    [SerializeField]
    public UIButtomBar ui_buttom = null;

    private List<int> bought_packs_ = new List<int>();
    private ePOS_TYPE eforce_pos_ = ePOS_TYPE.kError;
    private bool is_initialized_ = false;
    #endregion

    #region Mono Function.
	// Update is called once per frame
	void Update ()
	{
        // Requests are applied here and then cleared, so each one moves the content once. A later
        // request in the same frame replaces an earlier one.
        if(ePOS_TYPE.kError != eforce_pos_)
        {
            GameObject target_gobj = null;
            switch(eforce_pos_)
            {
                case ePOS_TYPE.kGold:
                    target_gobj = gold_.gameObject;
                    break;
                case ePOS_TYPE.kJewel:
                    target_gobj = jewel_.gameObject;
                    break;
                case ePOS_TYPE.kToday:
                    target_gobj = today_.gameObject;
                    break;
            }

            set_contents_pos(target_gobj);
            eforce_pos_ = ePOS_TYPE.kError;
        }
    }
    #endregion

    /// <summary>
    /// EventType_ of 0 or below hides the mark. Values 1 to 3 pick format index 0 to 2, e.g.
    /// EventType_ 2 uses format 1 filled with BonusCount_.
    /// </summary>
    public static void set_sale_mark(ShopTableData _tbl, Image _sale_bg, Text _txt)
    {
        if(0 >= _tbl.EventType_)
        {
            _sale_bg.gameObject.SetActive(false);
            return;
        }

        // 표시해준다.
        _sale_bg.gameObject.SetActive(true);

        // 마크 이미지 찾기.
        _sale_bg.sprite = IconSprList.inst_.icon_[_tbl.LabelImage_];

        // 인덱스를 배열 화 하여
        int sale_format_index = _tbl.EventType_ - 1;
        string format = Const.ShopEventTypeFmt[sale_format_index];
        switch(_tbl.EventType_)
        {
            case 1:
                _txt.text = string.Format(format, _tbl.DiscountRate_);
                break;
            case 2:
                _txt.text = string.Format(format, _tbl.BonusCount_);
                break;
            case 3:
                _txt.text = format;
                break;
        }
    }

    #region Ui Open.
    /// <summary>
    /// 상점 ui를 열거나 닫는다.
    /// </summary>
    /// <param name="_open">true - 열기/ false - 닫기.</param>
    public void open_ui(bool _open)
    {
        // On close, only the empty-menu check runs. There is no logging, scroll request or data
        // setup.
        gameObject.SetActive(_open);

        // Ui를 닫을 때 할 처리.
        if (false == _open)
        {
            OutGameMgr_Temp.inst_.check_empty_menu_ui();
            return;
        }

        AppUtil.AppLog("Click_BotHUD_Shop", string.Empty, string.Empty);

        // Every open scrolls the content back to the top on the next Update.
        eforce_pos_ = ePOS_TYPE.kTop;

        // 그룹에 이미지 및 정보 넣어주기.
        if (false == is_initialized_)
        {
            // 19.02.27 출금신청은 한국에서 매번 보여지도록.
            withdral_desc_.SetActive(JsonTableMgr.s_language_ == SystemLanguage.Korean ? true : false);

            // This block runs until a shop-info response succeeds. is_initialized_ is set only
            // there, so reopening before a reply sends another request.
            today_.initialize_data();
            chest_.initialize_data();
            jewel_.initialize_data();
            gold_.initialize_data();

            // 서버에 상점 정보 요청.
            request_get_shop_info();
        }

        // 상점을 죽였는지 확인.
        int today_confirm = PlayerPrefs.GetInt("TodayConfirm", -1);
        // A missing key reads as -1 and a reset writes 0. Both trigger one notify refresh, then 1
        // marks it done until re_create_today_shop_list clears it.
        if (0 >= today_confirm)
        {
            // 00:00:00 에서 한번만 업데이트 해준다.
            PlayerPrefs.SetInt("TodayConfirm", 1);
            OutGameMgr_Temp.inst_.update_shop_notify();
        }
    }

    /// <summary>
    /// 일일 상품을 갱신하고 갱신 시간을 넘겨 준다.
    /// </summary>
    /// <returns>갱신된 리셋 시간.</returns>
    public string re_create_today_shop_list()
    {
        // 리스트 만들기.
        string refresh_time = today_.create_random_shop_list();

        // 처리하기 전에 꺼버렸다면? today confirm처리 꺼준다.
        if(false == gameObject.activeSelf)
        {
            // Writing 0 while the shop is closed makes the next open_ui refresh the shop
            // notification once more.
            PlayerPrefs.SetInt("TodayConfirm", 0);
        }
        OutGameMgr_Temp.inst_.update_shop_notify();

        return refresh_time;
    }
    #endregion

    #region Button Event.
    /// <summary>
    /// 골드 상점으로 넘어감.
    /// </summary>
    public void set_gold_shop()
    {
        // Only records the target. Update does the scrolling.
        eforce_pos_ = ePOS_TYPE.kGold;
    }

    /// <summary>
    /// 캐시 상점으로 넘어감.
    /// </summary>
    public void set_cash_shop()
    {
        eforce_pos_ = ePOS_TYPE.kJewel;
    }

    /// <summary>
    /// 금일 특가 상점으로 넘어감.
    /// </summary>
    public void set_today_shop()
    {
        eforce_pos_ = ePOS_TYPE.kToday;
    }

    /// <summary>
    /// 출금신청 상세.
    /// </summary>
    public void on_btn_withdrawal_detail()
    {
        Application.OpenURL("http://ppl.cm/r9goF");
    }

    /// <summary>
    /// 패키지 상품 구매.
    /// </summary>
    public void on_package_buy_click(int _package_id)
    {
        // Looked up by package item id. An unknown id logs an error and buys nothing.
        ShopTableData tbl_buy = JsonTableMgr.inst_.FindShopByPackageItemID(_package_id);
        if(tbl_buy == null)
        {
            Debug.LogErrorFormat("Package Shop Not Found! - {0}", _package_id);
            return;
        }

        AppUtil.AppLog("Click_BotHUD_Shop_NewUserPackage", "Package", _package_id.ToString());
        // The result arrives in on_response_package_buy, which finishes the purchase and reloads
        // shop info.
        IAPPurchase.try_buy_product(tbl_buy.Category_, tbl_buy.ProductID_, tbl_buy.ShopProductID_, on_response_package_buy);
    }
    #endregion

    #region CtrUiPan override.
    public override void InitView()
    {
        base.InitView();
    }

    /// <summary>
    /// 백버튼.
    /// </summary>
    /// <returns>상점이 열려있으면 Ui를 닫고 true를 반환한다.</returns>
    public override bool CheckBackKey()
    {
        if (false == isStart)
        {
            return false;
        }

        if (true == gameObject.activeSelf)
        {
            open_ui(false);
            return true;
        }

        return false;
    }
    #endregion

    /// <summary>
    /// 특가,젬,골드 버튼을 눌렀을 때 컨텐츠의 위치를 조정하는 함수.
    /// </summary>
    /// <param name="_target">위치를 조정 중심이 될 타겟 Gameobject.</param>
    private void set_contents_pos(GameObject _target)
    {
        // A null target leaves the content at the origin. Otherwise y is mirrored and shifted by
        // TOP_HEIGHT, e.g. target y -500 gives content y 440, and x is always 0.
        Vector3 set_pos = Vector3.zero;
        if(null != _target)
        {
            RectTransform target_rtrans = _target.GetComponent<RectTransform>();
            set_pos = target_rtrans.anchoredPosition;

            set_pos.y = -set_pos.y - TOP_HEIGHT; // 캔버스가 커짐에따라 높이 보정 (강제 고정)
            set_pos.x = 0f;
        }
        contents_.anchoredPosition = set_pos;
    }

    #region Response.
    /// <summary>
    /// 서버에 유저의 상점 정보 요청.
    /// </summary>
    private void request_get_shop_info()
    {
        // The wait message stays until on_response_get_shop_info hides it, on success or failure.
        SystemMsg.show_wait_msg(true);
        Dictionary<string, object> requ_body = new Dictionary<string, object>();
        requ_body.Add("pg", "shop_getshopinfo");
        requ_body.Add("gsn", NetDataMgr.Instance.MyGsn_);
        ServerConnectMgr.Instance.WebAPI(requ_body, on_response_get_shop_info);
    }

    /// <summary>
    /// 서버의 상점 정보 요청에 대한 응답 데이터.
    /// </summary>
    /// <param name="_is_success">Request 성공 실패 유무.</param>
    /// <param name="_resp">받은 데이터.</param>
    private void on_response_get_shop_info(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);
        if (_is_success == false)
        {
            // A transport failure only offers a restart.
            SystemMsg.show_msg(2000004, () =>
            {
                AppUtil.RestartApplication();
            });
            return;
        }

        JSONObject body = _resp["data"];
        string result = _resp["result"].str;
        // A non-success result shows the server code and leaves is_initialized_ false, so the next
        // open asks again.
        if ("success" != result)
        {
            SystemMsg.net_error(body["code"].str, MsgTy.kOK);
            return;
        }

        // 구매 이력 처리.
        bought_packs_.Clear();
        // Purchase ids arrive as strings. A non-numeric entry makes int.Parse throw and stops the
        // rest of this handler.
        foreach(var itr in body["purchase"].list)
        {
            bought_packs_.Add(int.Parse(itr.str));
        }

        // 부스터 처리.
        NetDataMgr.Instance.booster_max_gold_ = long.Parse(body["booster_gold_max"].str);
        // Current progress is max minus the server's booster_gold, e.g. max 1000 and booster_gold
        // 300 give 700.
        long max_get = long.Parse(body["booster_gold"].str);
        NetDataMgr.Instance.booster_cur_get_ = NetDataMgr.Instance.booster_max_gold_ - max_get;
        gold_.refresh_gold_booster(NetDataMgr.Instance.booster_cur_get_, NetDataMgr.Instance.booster_max_gold_);

        // 패키지 상품 처리.
        List<ShopTableData> package_ori_li = JsonTableMgr.inst_.FindShopDataByCategory(eShopCategory.kPackage, 1);
        // The break right after Remove stops the inner foreach from going on over a changed list.
        // Each bought id drops at most one matching entry.
        foreach(var bought_itr in bought_packs_)
        {
            foreach(var data_itr in package_ori_li)
            {
                // 이미 구매한 패키지라면 리스트에서 뺀다.
                if(data_itr.ProductID_ == bought_itr)
                {
                    package_ori_li.Remove(data_itr);
                    break;
                }
            }
        }

        // Only the first remaining package is shown. Its PrefabID_ fills PACKAGE_PREFAB_PATH, e.g.
        // prefab 3 loads prefab/out_ui/package/3.
        if(0 < package_ori_li.Count)
        {
            package_root_.gameObject.SetActive(true);

            // 프리팹 id를 읽어서 UI를 생성한다.
            PackageListTableData package_tbl = JsonTableMgr.inst_.FindPackageByID(package_ori_li[0].ItemID_);
            string prefab_path = string.Format(PACKAGE_PREFAB_PATH, package_tbl.PrefabID_);
            GameObject package_obj = AppUtil.LoadUI(package_root_, prefab_path);
            package_obj.SetActive(true);
        }
        else
        {
            package_root_.gameObject.SetActive(false);
        }

        // Set only after a fully successful response.
        is_initialized_ = true;
    }

    /// <summary>
    /// 상품 구매에 대한 응답 처리.
    /// </summary>
    /// <param name="_is_success">Request 성공 실패 유무.</param>
    /// <param name="_resp">받은 데이터.</param>
    private void on_response_package_buy(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);
        // Failure handling matches the shop-info response.
        if (_is_success == false)
        {
            SystemMsg.show_msg(2000004, () =>
            {
                AppUtil.RestartApplication();
            });
            return;
        }

        JSONObject body = _resp["data"];
        string result = _resp["result"].str;
        if ("success" != result)
        {
            SystemMsg.net_error(body["code"].str, MsgTy.kOK);
            return;
        }

        string product_id = body["product_id"].str;
        // The store purchase is finished only after the server reports success.
        GOS_AppHelper.Instance.IAP_FinishPurchase(product_id);
        Debug.LogFormat("Purchase Finished - id:{0}", product_id);

        // 구매 메세지.
        SystemMsg.toast_msg(MSG_BUY_COMPLETE_ID);

        // 보상 처리가 끝났으니 UI도 꺼준다.
        for (int i = 0; package_root_.childCount > i; ++i)
        {
            // Destroy takes effect at frame end, so childCount stays fixed while looping. The
            // shop-info request below rebuilds one package from what is left.
            Destroy(package_root_.GetChild(i).gameObject);
        }

        // 우편 카운트 등록.
        NetDataMgr.Instance.MyUserInfo_.post_cnt_++;
        // The post count is raised locally before the notify refresh, without waiting for a server
        // count.
        OutGameMgr_Temp.inst_.update_post_notify();

        // 다시 요청하여 구매 불가능 패키지를 넣어준다.
        request_get_shop_info();
    }
    #endregion
}
