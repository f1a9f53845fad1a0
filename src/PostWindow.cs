/*
 * Mailbox list window. On first open it downloads page 1 of up to 100 posts, stores them through
 * NetDataMgr.SetPostList and builds one DefaultPostItem per post from the stored dictionary.
 * Update ticks every item's time limit once per real-time second and destroys items queued through
 * add_expired_post. Clicking an item opens PostDetail, and mark_clear_downloads makes the next
 * open download again.
 */
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.UI;
using DG.Tweening;

public class PostWindow : CtrUiPan
{
    private const float UPDATE_INTERVAL = 1f;
    [SerializeField] private PostDetail post_detail_;
    [SerializeField] private DefaultPostItem default_post_;
    [SerializeField] private Transform contents_parent_;
    [SerializeField] private GameObject no_post_msg_;
    private List<DefaultPostItem> cached_post_list_;
    private List<DefaultPostItem> expired_post_;
    private float next_update_time_;
    private bool is_downloaded_post_;

    private void Awake()
    {
        // The template item is hidden so only instantiated copies appear in the list.
        default_post_.gameObject.SetActive(false);
    }

    private void Update()
    {
        if ((null != cached_post_list_) && (0 < cached_post_list_.Count))
        {
            if (next_update_time_ < Time.realtimeSinceStartup)
            {
                next_update_time_ = Time.realtimeSinceStartup + UPDATE_INTERVAL;
                foreach (var item in cached_post_list_)
                    item.update_limit_time(false);

                // Queued items are destroyed and removed only after the foreach, since removing
                // from cached_post_list_ while enumerating it would throw.
                if ((null != expired_post_) && (0 < expired_post_.Count))
                {
                    foreach (var item in expired_post_)
                    {
                        Destroy(item.gameObject);
                        cached_post_list_.Remove(item);
                    }
                    expired_post_.Clear();
                }
            }
        }
    }

    public void open_ui(bool _open)
    {
        this.gameObject.SetActive(_open);

        if (_open)
        {
            AppUtil.AppLog("Click_TopHUD_Profile_Mailbox", string.Empty, string.Empty);
            // Any open detail is closed silently whenever the window opens.
            post_detail_.close_ui(true);

            if (!is_downloaded_post_)
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("pg", "post_getpostlist");
                data.Add("gsn", NetDataMgr.Instance.MyGsn_);
                data.Add("cur_page", "1");
                data.Add("list_item_cnt", "100");

                SystemMsg.show_wait_msg(true);
                ServerConnectMgr.Instance.WebAPI(data, this.on_response_get_post_list);
            }
        }
    }

    public void create_post_list()
    {
        // Rebuilding destroys all existing copies first, so calling it again never duplicates
        // entries.
        if (null != cached_post_list_)
        {
            foreach (var item in cached_post_list_)
                Destroy(item.gameObject);
            cached_post_list_.Clear();
        }
        else
        {
            cached_post_list_ = new List<DefaultPostItem>();
        }

        var post_table = NetDataMgr.Instance.Dic_PostInfo_;
        if (0 >= post_table.Count)
        {
            // With no posts, the user's post count is reset to zero and the empty message is
            // shown; otherwise the count is set to the number of items built.
            NetDataMgr.Instance.MyUserInfo_.post_cnt_ = 0;
            no_post_msg_.SetActive(true);
            return;
        }

        no_post_msg_.SetActive(false);
        foreach (var post_item in post_table.Values)
        {
            var add_item = Instantiate(default_post_, contents_parent_);
            add_item.set_data(this, post_item);
            cached_post_list_.Add(add_item);
        }

        NetDataMgr.Instance.MyUserInfo_.post_cnt_ = cached_post_list_.Count;
    }

    public void update_post_state(int _post_seq)
    {
        foreach (var post_item in cached_post_list_)
        {
            // Each item whose post_seq matches refreshes its own display.
            if (post_item.post_seq == _post_seq)
                post_item.update_data();
        }
    }

    public void mark_clear_downloads()
    {
        is_downloaded_post_ = false;
        // expired_post_ is dropped too, so items queued from the old list are not destroyed later
        // by Update.
        expired_post_ = null;
    }

    #region Button Events

    public void on_btn_close()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        this.open_ui(false);
    }

    public void on_post_item_click(int _post_id)
    {
        post_detail_.open_ui(_post_id);
    }

    #endregion

    public void add_expired_post(DefaultPostItem _item)
    {
        if (null == expired_post_)
            expired_post_ = new List<DefaultPostItem>();

        expired_post_.Add(_item);
    }

    public override void InitView()
    {
        base.InitView();
    }

    public override bool CheckBackKey()
    {
        if (!this.isStart)
            return false;

        // Only an open detail consumes the back key; the window itself is never closed by it here.
        if (post_detail_.CheckBackKey())
            return true;

        return false;
    }


    #region Server Communication

    private void on_response_get_post_list(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);

        if (false == _is_success)
        {
            SystemMsg.show_msg(2000004, () => { AppUtil.RestartApplication(); });
            return;
        }

        var data_json = _resp["data"];

        if ("success" != _resp["result"].str)
        {
            SystemMsg.net_error(data_json["code"].str);
            return;
        }

        NetDataMgr.Instance.SetPostList(data_json);
        // The flag is set only on success, so a failed or rejected download is retried on the next
        // open.
        is_downloaded_post_ = true;

        create_post_list();
    }

    #endregion
}
