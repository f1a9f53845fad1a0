using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICharacter : CtrUiPan
{
    // [UI 캐릭터 상세 - 3.3.1.2.3.1]
    // [팝업 - 3.5.14]
    const string POPUP_HERO_DETAIL_PATH = "prefab/out_ui/popup/pop_hero_detail";

    // [팝업 - 3.5.17]
    const string POPUP_HERO_UPGRADE_PATH = "prefab/out_ui/popup/pop_hero_upgrade";

    // 유저 UI[Character] id 로 찾을수 있도록 한다.
    PopupHeroDetail hero_detail_;
    PopupHeroUpgrade hero_upgrade_;
    Dictionary<int, DefaultHeroItem> cached_hero_list_;

    #region Serialized variable

    /// <summary>
    /// [캐릭터 리스트]의 Default Item
    /// </summary>
    [SerializeField]
    DefaultHeroItem default_hero_item_;  // 보유한/보유하지 않은 영웅 모두 포함

    /// <summary>
    /// [캐릭터 리스트]의 Contents parent UI GameObject
    /// </summary>
    [SerializeField]
    Transform contents_parent_;

    /// <summary>
    /// 보유 캐릭터 수 Text
    /// </summary>
    [SerializeField]
    Text txt_hero_cnt_;

    /// <summary>
    /// [하단 UI 바] UI
    /// </summary>
    [SerializeField]
    public UIButtomBar ui_buttom;

    #endregion


    void Awake()
    {
        default_hero_item_.gameObject.SetActive(false);
    }


    /// <summary>
    /// Default Hero List 설정
    /// </summary>
    public void init_hero_list()
    {
        // 캐쉬시킨 캐릭터 리스트가 있다면...삭제 시켜준다.
        if(null != cached_hero_list_)
        {
            var item_list = cached_hero_list_.Values;
            foreach (var item in item_list)
            {
                Destroy(item.gameObject);
            }

            cached_hero_list_.Clear();
        }
        else
        {
            cached_hero_list_ = new Dictionary<int, DefaultHeroItem>();
        }

        var sorted_char_table_datas = CharacterSorter.get_sorted_hero_list(JsonTableMgr.inst_.character_.tables_);

        DefaultHeroItem temp = null;
        foreach(var data in sorted_char_table_datas)
        {
            if (0 != data.Type_)
                continue;

            temp = Instantiate(default_hero_item_, contents_parent_);
            temp.initialize( this, data );

            cached_hero_list_.Add( data.CharacterID_, temp );
        }

        update_hero_info();
    }


    /// <summary>
    /// 캐릭터 UI 를 열고 닫는다.
    /// </summary>
    /// <param name="_open"></param>
    public void open_ui(bool _open)
    {        
        gameObject.SetActive(_open);
        if (_open)
        {
            AppUtil.AppLog("Click_BotHUD_Character", string.Empty, string.Empty);
        }
        if(_open)
        {
            hero_detail_.open_ui(false, -1);
            update_hero_info();
        }
        else
        {
            hero_detail_.open_ui(false, -1);
            hero_upgrade_.open_ui(false, 0);

            OutGameMgr_Temp.inst_.check_empty_menu_ui();
        }
    }


    public void close_hero_detail()
    {
        hero_detail_.open_ui(false, -1);
    }


    /// <summary>
    /// 보유하지 않은/한 영웅 정보 최신화
    /// </summary>
    public void update_hero_info()
    {
        int cnt_total_char = JsonTableMgr.inst_.GetTotalUseAbleCharacterCount();
        int cnt_owned_char = NetDataMgr.Instance.GetOwnedHeroCount();
        txt_hero_cnt_.text = string.Format( "{0}/{1}", cnt_owned_char, JsonTableMgr.inst_.GetTotalUseAbleCharacterCount() );

        // 4. [탑에서 기물에게 upgrade 가능한 유저의 경우] 또는 [보유 기물 레벨업 가능 한 경우]
        //     　   [기물][UI 버튼이] 나오며, 해당 버튼은 [기물][UI][캐릭터] 로 [직행하도록 한다.]
        bool is_upgradable = false;
        var dic_hero_info = NetDataMgr.Instance.Dic_HeroInfo_;
        foreach(var hero_info in dic_hero_info.Values)
        {
            cached_hero_list_[ hero_info.char_id_ ].update_hero_info( hero_info );

            // 추가 정보처럼 강화 가능 마크 표시
            if( false == is_upgradable
                && cached_hero_list_[ hero_info.char_id_ ].is_upgrade_enabled )
            {
                is_upgradable = true;
            }
        }

        if(true == hero_detail_.is_open())
        {
            hero_detail_.update_hero_detail_info();
        }

        if(true == hero_upgrade_.is_open())
        {
            hero_upgrade_.update_info(true);
        }

        OutGameMgr_Temp.inst_.update_character_notify( is_upgradable );
    }


    public void on_hero_selected(int _hero_id)
    {
        hero_detail_.open_ui(true, _hero_id);
    }


    #region Load P.F
    public override void load_popup_ui(Transform _parent)
    {
        hero_detail_ = AppUtil.LoadUI<PopupHeroDetail>( _parent, POPUP_HERO_DETAIL_PATH );
        hero_upgrade_ = AppUtil.LoadUI<PopupHeroUpgrade>( _parent, POPUP_HERO_UPGRADE_PATH );
    }
    #endregion

    public PopupHeroUpgrade hero_upgrade_ui
    {
        get {
            return this.hero_upgrade_;
        }
    }

    public override void InitView()
    {
        base.InitView();
    }

    public override bool CheckBackKey()
    {
        if (false == isStart)
        {
            return false;
        }

        if (true == hero_upgrade_.CheckBackKey())
        {
            return true;
        }

        if (true == hero_detail_.CheckBackKey())
        {
            return true;
        }

        if (true == gameObject.activeSelf)
        {
            open_ui(false);
            return true;
        }

        return false;
    }
}
