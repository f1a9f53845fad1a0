using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 금일의 상품 처리 클래스.
/// </summary>
public class ShopTodayGroup : MonoBehaviour
{
    /// <summary>
    /// One of the four daily slots. tbl_hero_ stays null until set_data, and the buy response skips
    /// such slots.
    /// </summary>
    [System.Serializable]
    public class ShopItemData
    {
        [HideInInspector]
        public ShopTableData tbl_shop_ = null;
        [HideInInspector]
        public CharacterTableData tbl_hero_ = null;
        [HideInInspector]
        public int index_ = -1;
        public GameObject sold_out_ = null;
        public Image icon_ = null;
        public Image icon_frame_ = null;
        public Image mask_col_ = null;
        public Image sale_img_ = null;
        public Text name_ = null;
        public Text cost_ = null;
        public Text txt_sale_ = null;
        public Button btn_ = null;

        // for today shop
        public Text stone_cnt_ = null;

        /// <summary>
        /// 데이터 세팅.
        /// </summary>
        /// <param name="_index">인덱스.</param>
        /// <param name="_tbl_shop">샵 상품 테이블 정보.</param>
        public void set_data(int _index, ShopTableData _tbl_shop, bool _is_bought)
        {
            // 인덱스 세팅.
            index_ = _index;
            tbl_shop_ = _tbl_shop;
            // A character product's ItemID_ is a character id.
            tbl_hero_ = JsonTableMgr.inst_.FindCharacterByID(tbl_shop_.ItemID_);

            // 캐릭터 아이콘.
            icon_.sprite = IconSprList.inst_.icon_[tbl_hero_.IconName_];

            // 투명도 넣기.
            icon_frame_.sprite = IconSprList.inst_.icon_[Const.CardGradeFrame[tbl_hero_.Tier_ - 1]];
            // Tier is 1-based, so it is reduced by 1 to index the frame and colour tables.
            mask_col_.color = IconSprList.inst_.grade_mask_color_[tbl_hero_.Tier_ - 1];

            // 캐릭터 이름.
            name_.text = JsonTableMgr.inst_.get_localize_str(tbl_hero_.CharacterName_, SystemLanguage.Unknown);

            // 단가 처리하기.
            cost_.text = tbl_shop_.Price_.ToString("0");

            // 스톤 수량.
            stone_cnt_.text = tbl_shop_.ItemCount_.ToString();

            // 할인 세일 처리.
            UIShop.set_sale_mark(tbl_shop_, sale_img_, txt_sale_);

            // 구매 완료 여부.
            if(_is_bought == true)
            {
                // 구매를 했다면 품절처리.
                set_soldout();
            }
            else
            {
                sold_out_.SetActive(false);
                btn_.interactable = true;
            }
        }

        /// <summary>
        /// 품절 처리.
        /// </summary>
        public void set_soldout()
        {
            sold_out_.SetActive(true);

            // 세일 마크 끄기.
            sale_img_.gameObject.SetActive(false);

            // 버튼 비활성화.
            btn_.interactable = false;
        }
    }

    /// <summary>
    /// Slot layout: two tier-1 picks, a third that is tier 2 at 50% or else tier 1, and a fourth
    /// that is tier 3 at 10% or else tier 2.
    /// </summary>
    private const int TODAY_TIER_1_CNT = 2; // 항상 티어1 제품 2개를 넣자.
    private const int TODAY_ITEM_3_RARE_RATE = 50; // 티어 2 아이템 등장 확률.
    private const int TODAY_ITEM_4_EPIC_RATE = 10; // 티어 3 아이템 등장 확률.
    /// <summary>
    /// Random.Range(0, 100) on ints yields 0..99, so "rate &gt; roll" succeeds for exactly rate
    /// values out of 100.
    /// </summary>
    private const int RATIO_MAX = 100; // 확률을 구하기 위해 100으로 나눠준다.
    private const int MSG_TODAY_TIME_ID = 15030003; // [갯신까지] %1s%2s
    private const int MSG_BUY_COMPLETE_ID = 15030009; // 구매가 완료되었습니다.
    private const int MSG_BUY_ASK_ID = 15030019; // %s를 구매하시겠습니까?
    private const int MSG_REFRESH_ASK_ID = 15030023; // %1s 보석을 소비하여 상품 목록을 재생성합니다\n\n계속 하시겠습니까?
    private const int MSG_REFRESH_COMPLETE_ID = 15030014; // 상품 목록이 갱신되었습니다.

    private const int TODAY_ITEM_CNT = 4;
    private const float UPDATE_INTERVAL = 1f;
    private const int TODAY_RESET_TIME_ID = 4;

    // 금일의 일정.
    [SerializeField]
    private List<ShopItemData> shop_datas_ = null;

    // 갱신 갱신 남은 시간.
    [SerializeField]
    private Text txt_refresh_time_ = null;

    // 갱신 보석 수량.
    private ShopTableData tbl_shop_refresh_ = null;

    /// <summary>
    /// MinValue means no refresh time is known, and Update then leaves the timer text alone.
    /// </summary>
    private DateTime next_refresh_time_ = DateTime.MinValue;
    private string localize_format_ = string.Empty;
    private float next_update_time_ = 0f;

    #region Mono Function.
	// Update is called once per frame
	void Update ()
	{
        // 다음 갱신 시간이 지정되지 않았다면 넘어간다.
        if (Time.realtimeSinceStartup > next_update_time_ &&
            DateTime.MinValue != next_refresh_time_)
        {
            // Throttles the countdown text to once per real-time second.
            next_update_time_ = Time.realtimeSinceStartup + UPDATE_INTERVAL;

            // The format is fetched once and cached; reset() clears it so the next tick fetches it
            // again.
            if (string.IsNullOrEmpty(localize_format_) == true)
            {
                // 현지화 텍스트를 얻어오자.
                localize_format_ = JsonTableMgr.inst_.get_localize_str(MSG_TODAY_TIME_ID, SystemLanguage.Unknown);
            }

            // 시간을 계산해서 넣어준다.
            TimeSpan time_span = next_refresh_time_ - DateTime.Now;
            // TotalHours is truncated, so a span of 1 day 2 h 30 m shows 26 and 30, not 2. Past
            // the refresh time both values go negative.
            txt_refresh_time_.text = string.Format(localize_format_, (int)time_span.TotalHours, time_span.Minutes);
        }
	}
    #endregion

    public void reset()
    {
        localize_format_ = string.Empty;
    }

    /// <summary>
    /// 데이터 초기화.
    /// </summary>
    public void initialize_data()
    {
        // 갱신 시간 얻어오기.
        string refresh_str = PlayerPrefs.GetString("TodayRefresh", string.Empty);
        // The saved string must match TIME_14_FORMAT, or ParseExact throws.
        if (false == string.IsNullOrEmpty(refresh_str))
            next_refresh_time_ = System.DateTime.ParseExact(refresh_str, Const.TIME_14_FORMAT, AppUtil.KR_Format);

        List<ShopTableData> refresh_li = JsonTableMgr.inst_.FindShopDataByCategory(eShopCategory.kShopRefresh);
        // Requires at least one kShopRefresh row; an empty list makes index 0 throw.
        tbl_shop_refresh_ = refresh_li[0];

        // 슬롯의 갯수 만큼 돌자.
        int today_id = 0;
        int today_bought = 0;
        // Loading stops at the first slot with missing prefs; slots already set keep their new
        // data and the rest keep their old data.
        for (int i=0; i<TODAY_ITEM_CNT; ++i)
        {
            today_id = PlayerPrefs.GetInt(string.Format("Today{0}", i), -1);
            today_bought = PlayerPrefs.GetInt(string.Format("Today{0}Bought", i), -1);
            if(today_id == -1 || today_bought == -1)
            {
                Debug.LogErrorFormat("Today ShopInfo Load Failed! - ID:{0}, Bought:{1}", today_id, today_bought);
                return;
            }

            ShopTableData tbl_shop = JsonTableMgr.inst_.FindShopDataByID(today_id);
            // The bought flag is stored as an int, and any value above 0 counts as bought.
            shop_datas_[i].set_data(i, tbl_shop, today_bought > 0 ? true : false);
        }

    }

    #region Button Event.
    /// <summary>
    /// 상품 구매.
    /// </summary>
    /// <param name="_slot">슬롯 번호(0 ~ 3).</param>
    public void on_btn_today_item_buy(int _slot)
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        // _slot must be 0..3, matching the shop_datas_ entries.
        ShopItemData data = shop_datas_[_slot];

        // 구매할 수 있는 재화가 있는지 확인.
        if (data.tbl_shop_.Price_ > NetDataMgr.Instance.MyUserInfo_.gold_)
        {
            // 골드가 부족합니다.
            string lack_str = JsonTableMgr.inst_.get_localize_str(1000005, SystemLanguage.Unknown);
            string localize = string.Format(lack_str, JsonTableMgr.inst_.get_localize_str(15000001,
                SystemLanguage.Unknown));

            // 이동 물어본다.
            AppUtil.AppLog("View_LackPopup_Gold", string.Empty, string.Empty);
            SystemMsg.show_msg(localize, MsgTy.kYesNo, () =>
            {
                // 골드 상점 이동.
                OutGameMgr_Temp.inst_.ui_shop.open_ui(true);
                OutGameMgr_Temp.inst_.ui_shop.set_gold_shop();

                AppUtil.AppLog("Move_LackPopup_Gold_To_Shop", string.Empty, string.Empty);
            });
            return;
        }

        // 구매 물어보자.
        string ask_str = JsonTableMgr.inst_.get_localize_str(MSG_BUY_ASK_ID, SystemLanguage.Unknown);
        string ask_localize = string.Format(ask_str,
            JsonTableMgr.inst_.get_localize_str(data.tbl_hero_.CharacterName_, SystemLanguage.Unknown));
        SystemMsg.show_msg(ask_localize, MsgTy.kYesNo, () =>
        {
            // 구매 요청.
            request_buy(data);
        });
    }

    /// <summary>
    /// 상품 목록 갱신.
    /// </summary>
    public void on_btn_refresh_list()
    {
        // 재화가 있는지 확인.
        if (NetDataMgr.Instance.MyUserInfo_.jewel_ < tbl_shop_refresh_.Price_)
        {
            // 보석이 부족합니다.
            string lack_str = JsonTableMgr.inst_.get_localize_str(1000005, SystemLanguage.Unknown);
            string localize = string.Format(lack_str, JsonTableMgr.inst_.get_localize_str(15000002,
                SystemLanguage.Unknown));

            // 이동 물어본다.
            AppUtil.AppLog("View_LackPopup_Dia", string.Empty, string.Empty);
            SystemMsg.show_msg(localize, MsgTy.kYesNo, () =>
            {
                // 보석 상점 이동.
                OutGameMgr_Temp.inst_.open_ui(eUIIndex.kShop);
                OutGameMgr_Temp.inst_.ui_shop.set_cash_shop();

                AppUtil.AppLog("Move_LackPopup_Dia_To_Shop", string.Empty, string.Empty);
            });
            return;
        }

        string ask_str = JsonTableMgr.inst_.get_localize_str(MSG_REFRESH_ASK_ID, SystemLanguage.Unknown);
        // The refresh price fills the first placeholder of the question.
        string ask_localize = string.Format(ask_str, tbl_shop_refresh_.Price_);
        SystemMsg.show_msg(ask_localize, MsgTy.kYesNo, () =>
        {
            // 서버에 요청.
            request_refresh_today_list();
        });
    }
    #endregion

    #region Shop Item Create.
    /// <summary>
    /// 상품을 새로 만들어서 UI에 등록한다.
    /// 갱신 시간도 항상 같이 갱신한다.
    /// </summary>
    /// <returns>다음 갱신 시간 (시간 정보 문자열)</returns>
    public string create_random_shop_list()
    {
        List<ShopTableData> shop_li = JsonTableMgr.inst_.FindShopDataByCategory(eShopCategory.kCharacter);
        // This checks only the total count; single tier groups can still be too small. A draw from
        // an empty group is skipped.
        if(shop_li.Count < TODAY_ITEM_CNT)
        {
            Debug.LogErrorFormat("Shop Active CharacterType Error! - Cur:{0} Need At Least {1}",
                shop_li.Count, TODAY_ITEM_CNT);
            return string.Empty;
        }

        // 최대 갯수만큼 Random 고르기.
        List<ShopTableData> choice_li = new List<ShopTableData>();

        // 티어 별로 재그룹핑.
        List<List<ShopTableData>> group_li = get_regroup_by_tier(shop_li);

        // 티어1에서 2개 뽑기.
        get_random_shop_item(TODAY_TIER_1_CNT, ref choice_li, group_li[0]);

        // 티어2를 뽑을지 티어1을 뽑을지 정해보자.
        if (TODAY_ITEM_3_RARE_RATE > UnityEngine.Random.Range(0, RATIO_MAX))
        {
            // 50% - 레어 뽑자.
            get_random_shop_item(1, ref choice_li, group_li[1]);
        }
        else
        {
            // 50% - 티어1을 고른다.
            get_random_shop_item(1, ref choice_li, group_li[0]);
        }

        // 에픽은 10%로 뽑자.
        if (TODAY_ITEM_4_EPIC_RATE > UnityEngine.Random.Range(0, RATIO_MAX))
        {
            // 10% - 에픽을 뽑는다.
            get_random_shop_item(1, ref choice_li, group_li[2]);
        }
        else
        {
            // 90% - 중복되지 않는 <레어> 티어 아이템을 뽑는다.
            get_random_shop_item(1, ref choice_li, group_li[1]);
        }

        // 선정된 아이템들을 조건에 따라 소트하자.
        List<ShopTableData> sorted_li = CharacterSorter.get_sorted_shop_datas(choice_li);

        // 오름차순 정렬이 된 상태로 넣는다.
        for (int i = 0; TODAY_ITEM_CNT > i; ++i)
        {
            shop_datas_[i].set_data(i, sorted_li[i], false);
            // Slot ids and bought = 0 are persisted so initialize_data can restore this list on a
            // later launch.
            PlayerPrefs.SetInt(string.Format("Today{0}", i), sorted_li[i].ProductID_);
            PlayerPrefs.SetInt(string.Format("Today{0}Bought", i), 0);
        }

        // 갱신 시간 계산.
        TimeSpan reset_time = JsonTableMgr.GetResetTimeingStartTime(TODAY_RESET_TIME_ID);

        // 리셋 시간을 내일로 등록하면 된다.
        DateTime cur_time = DateTime.Now;
        // The next refresh is always tomorrow at the reset time of day. For example, a refresh at
        // 14:00 on day D with reset 05:00 gives D+1 05:00.
        DateTime next_time = cur_time.AddDays(1);
        string next_str = string.Format(Const.TIME_FORMAT, next_time.Year, next_time.Month, next_time.Day,
            reset_time.Hours, reset_time.Minutes, reset_time.Seconds);
        // Const.TIME_FORMAT must produce text that TIME_14_FORMAT parses back.
        next_refresh_time_ = System.DateTime.ParseExact(next_str, Const.TIME_14_FORMAT, AppUtil.KR_Format);
        PlayerPrefs.SetString("TodayRefresh", next_str);

        return next_str;
    }

    /// <summary>
    /// 캐릭터 리스트를 티어별로 분리한다.
    /// </summary>
    /// <param name="_total_list">주어진 캐릭터들의 리스트.</param>
    /// <returns>티어 분리된 리스트.</returns>
    private List<List<ShopTableData>> get_regroup_by_tier(List<ShopTableData> _total_list)
    {
        // One list per tier, tiers 1..4. A character with a tier outside that range makes the
        // indexer throw.
        List<List<ShopTableData>> grouped_li = new List<List<ShopTableData>>();

        // 그룹에 갯수만큼 만든다.
        for (int i=0; i<TODAY_ITEM_CNT; ++i)
        {
            grouped_li.Add(new List<ShopTableData>());
        }

        CharacterTableData chrData = null;
        foreach (var itr in _total_list)
        {
            chrData = JsonTableMgr.inst_.FindCharacterByID(itr.ItemID_);
            grouped_li[chrData.Tier_ - 1].Add(itr);
        }

        return grouped_li;
    }

    /// <summary>
    /// Shop 리스트에서 Random Index를 추출하여 주어진 뽑게수 만큼 뽑아 온다.
    /// </summary>
    /// <param name="_draw_cnt">뽑기 숫자.</param>
    /// <param name="_ret_list">리턴될 리스트.</param>
    /// <param name="_from_list">원본 리스트.</param>
    private void get_random_shop_item(int _draw_cnt, ref List<ShopTableData> _ret_list, List<ShopTableData> _from_list)
    {
        for (int i = 0; _draw_cnt > i; ++i)
        {
            // 하나를 고른다.
            int rand = UnityEngine.Random.Range(0, _from_list.Count);

            // Count가 같게 나왔다면 유저가 있는 것보다 더 많은 슬롯을 사용하고 있으므로 그냥 return.
            if(_from_list.Count <= rand)
            {
                return;
            }
            _ret_list.Add(_from_list[rand]);
            // Removal changes the caller's tier group, so later draws from the same tier cannot
            // repeat this product.
            _from_list.RemoveAt(rand);
        }
    }

    /// <summary>
    /// 일일 상점 아이템 구매 요청.
    /// </summary>
    /// <param name="_data">해당 슬롯 데이터.</param>
    private void request_buy(ShopItemData _data)
    {
        // 서버에 일일상점 구매 처리 요청.
        Dictionary<string, object> requ_body = new Dictionary<string, object>();
        requ_body.Add("pg", "shop_buyitem");
        requ_body.Add("gsn", NetDataMgr.Instance.MyGsn_);
        requ_body.Add("product_id", _data.tbl_shop_.ProductID_.ToString());

        SystemMsg.show_wait_msg(true);
        ServerConnectMgr.Instance.WebAPI(requ_body, on_buy_item_response);
    }

    /// <summary>
    /// 일일상점 리스트 재갱신 요청.
    /// </summary>
    private void request_refresh_today_list()
    {
        // 서버에 일일상점 구매 처리 요청.
        Dictionary<string, object> requ_body = new Dictionary<string, object>();
        // A refresh is bought like a shop product, through the same page with the refresh product
        // id.
        requ_body.Add("pg", "shop_buyitem");
        requ_body.Add("gsn", NetDataMgr.Instance.MyGsn_);
        requ_body.Add("product_id", tbl_shop_refresh_.ProductID_.ToString());

        SystemMsg.show_wait_msg(true);
        ServerConnectMgr.Instance.WebAPI(requ_body, on_today_refresh_response);
    }
    #endregion

    #region Response.
    /// <summary>
    /// 아이템 구매에 대한 서버 응답 처리.
    /// </summary>
    /// <param name="_is_success">Request가 성공했는가?</param>
    /// <param name="_resp">받은 데이터.</param>
    private void on_buy_item_response(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);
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

        // 비용 처리.
        long remain_gold = long.Parse(body["remain_value"].str);
        NetDataMgr.Instance.MyUserInfo_.gold_ = remain_gold; // 요청 중 변할 수 있으니 리턴값으로 다시 세팅 해준다.

        int item_id = int.Parse(body["item_id"].str);
        // 영웅석 획득 및 등록 처리.
        if (NetDataMgr.add_hero_stone(item_id, int.Parse(body["item_count"].str)) == true)
        {
            OutGameMgr_Temp.inst_.ui_character.init_hero_list();
        }

        // 품절 처리.
        foreach(var itr in shop_datas_)
        {
            if(itr.tbl_hero_ == null)
            {
                continue;
            }

            // 테이블 id와 아이템에 들어온 id가 동일한지 판단.
            if(itr.tbl_hero_.CharacterID_ == item_id)
            {
                itr.set_soldout();
                PlayerPrefs.SetInt(string.Format("Today{0}Bought", itr.index_), 1);
            }
        }

        // 타이틀 UI 갱신.
        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();
        OutGameMgr_Temp.inst_.ui_character.update_hero_info();

        // 구매 완료 문구 출력.
        SystemMsg.toast_msg(MSG_BUY_COMPLETE_ID);

        // 효과음 재생.
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.chest_unlock_);
    }

    /// <summary>
    /// 일일상점 재갱신에 대한 서버 응답 처리.
    /// </summary>
    /// <param name="_is_success">Request 성공 실패 유무.</param>
    /// <param name="_resp">받은 데이터.</param>
    private void on_today_refresh_response(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);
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

        // 비용 처리.
        long remain_gold = long.Parse(body["remain_value"].str);
        // remain_value is stored as the jewel balance here.
        NetDataMgr.Instance.MyUserInfo_.jewel_ = remain_gold;

        // 리스트 갱신.
        create_random_shop_list();

        // 타이틀 UI 갱신.
        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();

        // 구매 완료 문구 출력.
        SystemMsg.toast_msg(MSG_REFRESH_COMPLETE_ID);
    }
    #endregion
}
