/*
 * Forwards card and chest animation completion callbacks to the serialized PopupChestOpenSequence
 * and skips each call when none is assigned; the touch-complete callback maps to
 * on_chest_open_complete.
 */
using UnityEngine;

public class ChestAniEvent : MonoBehaviour
{
    [SerializeField]
    PopupChestOpenSequence popup_open_seq_; // 이벤트 콜백 클래스 참조

    void on_card_ani_complete()
    {
        if (null != popup_open_seq_) { popup_open_seq_.on_card_ani_complete(); } 
    }

    void on_chest_open_touch_complete()
    {
        if (null != popup_open_seq_) { popup_open_seq_.on_chest_open_complete(); } 
    }

    void on_chest_start_complete()
    {
        if (null != popup_open_seq_) { popup_open_seq_.on_chest_start_complete(); } 
    }
}
