using UnityEngine;
using UnityEngine.UI;

#if FIREBASE
using Firebase;
using Firebase.Analytics;
using Firebase.Messaging;
#endif  // #if FIREBASE

/// <summary>
///マスター1行分のデータを提供するクラス
/// </summary>
public class PostMessageTableData
{
    /// <summary>
    /// フィールド定義 PostID
    /// </summary>
	public int PostID_ = -1;
    /// <summary>
    /// フィールド定義 PostTitle
    /// </summary>
	public int PostTitle_ = -1;
    /// <summary>
    /// フィールド定義 PostDetail
    /// </summary>
	public int PostDetail_ = -1;


    /// <summary>
    /// コピーメソッド
    /// </summary>
    /// <returns> クラスのコピー インスタンス </returns>
    public PostMessageTableData get_clone()
    {
        PostMessageTableData buf = new PostMessageTableData();
        buf.PostID_ = this.PostID_;
		buf.PostTitle_ = this.PostTitle_;
		buf.PostDetail_ = this.PostDetail_;

        return buf;
    }

}
