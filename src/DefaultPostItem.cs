/*
 * Fills one mail-list row from a NetPostInfo and keeps the row's read state, attachment marker and
 * remaining-time label up to date. set_data stores the owning PostWindow and the post, then runs
 * update_data and update_limit_time(true). The window can call both methods again later. A later
 * expiry check hands the row back through add_expired_post, and a button press reports the post's
 * sequence number to the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DefaultPostItem : MonoBehaviour
{
    private const int LIMIT_INFINITY_DAY = 999;
    private const int POST_LIMIT_DAY_ID = 8020003;
    private const int POST_LIMIT_HOUR_ID = 8020004;
    private const int POST_LIMIT_MINUTE_ID = 8020005;

	[SerializeField] private GameObject read_;
	[SerializeField] private GameObject unread_;
	[SerializeField] private GameObject item_attached_;
	[SerializeField] private Text txt_title_;
    [SerializeField] private Text txt_send_date_;
    [SerializeField] private Text txt_limit_time_;

    private PostWindow parent_;
    private NetPostInfo net_post_;

    public void set_data(PostWindow _parent, NetPostInfo _net_post)
    {
        gameObject.SetActive(true);
        parent_ = _parent;
        net_post_ = _net_post;
        // A local_id_ of zero or less shows the server's title text unchanged. A positive id
        // selects a table entry, and its PostTitle_ key is localized.
        if (0 >= net_post_.local_id_)
        {
            txt_title_.text = net_post_.title_str_;
        }
        else
        {
            PostMessageTableData    _post_meg = JsonTableMgr.inst_.FindPostMessageByID(net_post_.local_id_);
            txt_title_.text = JsonTableMgr.inst_.get_localize_str(_post_meg.PostTitle_, SystemLanguage.Unknown);
        }
        // ParseExact throws if send_date_ does not match Const.TIME_14_FORMAT exactly. The
        // localized pattern then receives year, month and day as arguments 0, 1 and 2.
        DateTime _send_date = DateTime.ParseExact(net_post_.send_date_, Const.TIME_14_FORMAT, AppUtil.KR_Format);
        string _send_date_str = JsonTableMgr.inst_.get_localize_str(8020010, SystemLanguage.Unknown);
        txt_send_date_.text = string.Format(_send_date_str, _send_date.Year, _send_date.Month, _send_date.Day);
        update_data();
        update_limit_time(true);
    }

    public void update_data()
    {
        // Any status_ other than 0 counts as read.
        bool _is_read = (0 == net_post_.status_) ? false : true;
        read_.SetActive(_is_read);
        unread_.SetActive(!_is_read);
        if (0 < net_post_.items_.Count)
            item_attached_.SetActive(true);
        else
            item_attached_.SetActive(false);
    }

    public void update_limit_time(bool _is_init = false)
    {
        TimeSpan _rst = AppUtil.GetRemainTimeSpan(net_post_.expire_date_, true);
        string _str = string.Empty;
        int _get_time = 0;

        // Only non-initial calls report expiry, so a post that has already expired still gets a
        // label when first shown. In that case the minute count below is clamped to 0.
        if ( 0 > _rst.Ticks && _is_init == false)
        {
            parent_.add_expired_post(this);
            return;
        }
        
        // Beyond 999 whole days the label is hidden instead of showing a count.
        if( LIMIT_INFINITY_DAY < _rst.Days)
        {
            txt_limit_time_.gameObject.SetActive(false);
            return;
        }

        // Picks the largest unit with at least one whole count. For example, 1 day 5 hours shows 1
        // with the day text, 5 hours 30 minutes shows 5 with the hour text, and 45 minutes shows
        // 45 with the minute text.
        if (0 < (int)_rst.TotalDays)
        {
            _str = JsonTableMgr.inst_.get_localize_str(POST_LIMIT_DAY_ID, SystemLanguage.Unknown);
            _get_time = (int)_rst.TotalDays;
        }
        else if (0 < (int)_rst.TotalHours )
        {
            _str = JsonTableMgr.inst_.get_localize_str(POST_LIMIT_HOUR_ID, SystemLanguage.Unknown);
            _get_time = (int)_rst.TotalHours;
        }
        else
        {
            _str = JsonTableMgr.inst_.get_localize_str(POST_LIMIT_MINUTE_ID, SystemLanguage.Unknown);
            _get_time = (int)_rst.TotalMinutes;
            if (0 > _get_time)
                _get_time = 0;
        }
        txt_limit_time_.gameObject.SetActive(true);
        txt_limit_time_.text = string.Format(_str, _get_time);
    }
    public void on_btn_post_item()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        parent_.on_post_item_click(net_post_.post_seq_);
    }

    public int post_seq { get { return net_post_.post_seq_; } }
}
