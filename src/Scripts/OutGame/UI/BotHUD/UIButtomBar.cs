/*
 * The lobby's shop, character, battle, social and ranking tabs go through open, which plays the
 * shared button sound and then asks OutGameMgr_Temp to open that screen. Two methods show or hide
 * the new marks on the character and shop tabs.
 */
using UnityEngine;

/// <summary>
/// 로비 하단 탭 바 : 탭을 누르면 해당 UI 를 연다
/// </summary>
public class UIButtomBar : MonoBehaviour
{
    [SerializeField] GameObject character_new_notify_ = null;
    [SerializeField] GameObject shop_new_notify_ = null;

    public void update_character_new_notify(bool _enabled)
    {
        character_new_notify_.SetActive(_enabled);
    }

    public void update_shop_new_notify(bool _on)
    {
        shop_new_notify_.SetActive(_on);
    }

    public void on_btn_shop_click() { open(eUIIndex.kShop); }
    public void on_btn_character_click() { open(eUIIndex.kCharacter); }
    public void on_btn_battle_click() { open(eUIIndex.kBattleModes); }
    public void on_btn_social_click() { open(eUIIndex.kSocial); }
    public void on_btn_ranking_click() { open(eUIIndex.kRanking); }

    void open(eUIIndex _ui)
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        OutGameMgr_Temp.inst_.open_ui(_ui);
    }
}
