/*
 * Holds lobby sound clips set in the inspector, and loads character voices by name from Resources
 * under sound/char through char_. Awake sets inst_, which the top and bottom bars read as
 * UISoundList.inst_.btn_, so this object must be awake before they are clicked.
 */
using UnityEngine;

/// <summary>
/// 로비 UI 효과음 목록
/// </summary>
public class UISoundList : MonoBehaviour
{
    const string CHAR_SOUND_PATH = "sound/char/{0}";

    public static UISoundList inst_ = null;

    public AudioClip btn_;
    public AudioClip bgm_;
    /// <summary>
    /// 영웅 아이콘 이름으로 찾는 영웅 음성
    /// </summary>
    public ResourceDic<AudioClip> char_ = new ResourceDic<AudioClip>(CHAR_SOUND_PATH);
    public AudioClip chest_click_;
    public AudioClip chest_drop_;
    public AudioClip chest_open_;
    public AudioClip chest_new_card_;
    public AudioClip chest_result_;
    public AudioClip chest_unlock_;
    public AudioClip hero_upgrade_;
    public AudioClip hero_upgrade_icon_;
    public AudioClip league_promote_;
    public AudioClip league_demote_;
    public AudioClip quest_complete_;

    void Awake()
    {
        inst_ = this;
    }
}
