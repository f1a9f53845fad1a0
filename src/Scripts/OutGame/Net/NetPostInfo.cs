/*
 * Holds one mailbox post read from a server JSON object: scalar fields are read as strings and
 * parsed, then each attachment entry becomes an ItemInfo.
 */
using System.Collections.Generic;


public class NetPostInfo
{
    public const int NEW_POST = 0;
    public const int READ_POST = 1;

    public const string EMPTY_STR = "null";

    public int post_seq_;
    public int local_id_;
    public List<ItemInfo> items_ = new List<ItemInfo>();
    public string title_str_ = string.Empty;
    public string contents_str_ = string.Empty;
    public string send_date_ = string.Empty;
    public string expire_date_ = string.Empty;
    public int status_ = -1; // 0: 새글, 1: 읽은글

    public NetPostInfo() { }

    public void set_data(JSONObject _json_data)
    {
        post_seq_ = int.Parse(_json_data["post_seq"].str);
        // The source key is "locale_id", not "local_id".
        local_id_ = int.Parse(_json_data["locale_id"].str);
        title_str_ = _json_data["title"].str;
        contents_str_ = _json_data["contents"].str;
        send_date_ = _json_data["send_date"].str;
        expire_date_ = _json_data["expire_date"].str;
        status_ = int.Parse(_json_data["state"].str);

        var attach_item = _json_data["attachlist"];
        // Clearing first means calling set_data again replaces the attachments instead of
        // appending to them.
        items_.Clear();
        foreach (var iel in attach_item.list)
        {
            ItemInfo item_info = new ItemInfo();
            item_info.item_id_ = int.Parse(iel["item_id"].str);
            // The parsed int is cast straight to eItemType, so a value the enum does not define is
            // kept as is.
            item_info.item_ty_ = (eItemType)int.Parse(iel["item_type"].str);
            item_info.item_cnt_ = long.Parse(iel["item_cnt"].str);

            items_.Add(item_info);
        }
    }

    /// <summary>
    /// One attachment: its item type, its id, and a long count.
    /// </summary>
    public class ItemInfo
    {
        public eItemType item_ty_;
        public int item_id_;
        public long item_cnt_;
    }
}
