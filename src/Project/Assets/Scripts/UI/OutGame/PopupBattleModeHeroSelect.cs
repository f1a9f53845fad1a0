/*
 * Shows a popup listing the player's owned heroes and reports the chosen hero id to whoever opened
 * it. open_ui stores the callback and, when opening, rebuilds the list by cloning a hidden
 * template once per hero, in sorted order, under a parent node. Each clone is initialized with
 * this popup and its hero info, so picking one reaches on_hero_selected, which plays that hero's
 * sound and forwards the id to the stored callback. Clones are kept in cached_items_ by character
 * id, so the next open can destroy them first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupBattleModeHeroSelect : CtrUiPan
{
    [SerializeField]
    DefaultBattleModeHeroSelectItemData default_hero_item_;

    [SerializeField]
    Transform item_parent_node_;

    /// <summary>
    /// Replaced on every open_ui call, so a close through open_ui(false) leaves it null.
    /// </summary>
    private Action<int>     callBack_;

    private Dictionary<int, DefaultBattleModeHeroSelectItemData>
                           cached_items_;

    void Awake()
    {
        // The template stays hidden; only its clones are shown in the list.
        default_hero_item_.gameObject.SetActive(false);
    }

    public void open_ui(bool _open, Action<int> _callback = null)
    {
        callBack_ = _callback;

        gameObject.SetActive(_open);

        if (true == _open)
        {
            load_hero_list();
        }
    }

    public void  on_hero_selected(int _hero_id)
    {
        CharacterTableData tbl_char = JsonTableMgr.inst_.FindCharacterByID(_hero_id);

        AudioMgr.Instance.PlaySFX(UISoundList.inst_.char_[tbl_char.IconName_]);

        callBack_(_hero_id);
    }

    public void on_btn_close()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        open_ui(false, null);
    }

    public override bool CheckBackKey()
    {
        // 네이티브 백키 처리!!
        if (false == isStart)
        {
            return false;
        }

        if (true == gameObject.activeSelf)
        {
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

            open_ui(false);
            return true;
        }

        return false;
    }

    void        load_hero_list()
    {
        clear_hero_list();

        List<NetHeroInfo> list_my_chars =
            CharacterSorter.get_sorted_own_hero_list(NetDataMgr.Instance.Dic_HeroInfo_);

        foreach (NetHeroInfo info in list_my_chars)
        {
            DefaultBattleModeHeroSelectItemData inst_item
                = GameObject.Instantiate(default_hero_item_, item_parent_node_);

            inst_item.initialize_data(this, info);

            // Dictionary.Add throws on a repeated char_id_, so the sorted list must hold each hero
            // once.
            cached_items_.Add(info.char_id_, inst_item);
        }
    }

    void        clear_hero_list()
    {
        if (null != cached_items_)
        {
            // 전체 삭제!
            foreach (DefaultBattleModeHeroSelectItemData item in cached_items_.Values)
            {
                UnityEngine.Object.Destroy(item.gameObject);
            }

            cached_items_.Clear();
        }
        else
        {
            cached_items_ = new Dictionary<int, DefaultBattleModeHeroSelectItemData>();
        }
    }
}
