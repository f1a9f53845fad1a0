using UnityEngine;

/// <summary>
/// 클랜 검색 페이지 : 목록에서 클랜을 고르면 상세를 연다
/// </summary>
public class SocialSearchPage : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the inspector; a null parent throws only after the click sound has
    /// played.
    /// </summary>
    [SerializeField] UISocial parent_ = null;

    public void on_clan_selected()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        parent_.open_clan_detail();
    }
}
