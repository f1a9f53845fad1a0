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
public class PackageItemTableData
{
    /// <summary>
    /// フィールド定義 PackageID
    /// </summary>
	public int PackageID_ = -1;
    /// <summary>
    /// フィールド定義 ItemType
    /// </summary>
	public int ItemType_ = -1;
    /// <summary>
    /// フィールド定義 ItemID
    /// </summary>
	public int ItemID_ = -1;
    /// <summary>
    /// フィールド定義 ItemCount
    /// </summary>
	public int ItemCount_ = -1;


    /// <summary>
    /// コピーメソッド
    /// </summary>
    /// <returns> クラスのコピー インスタンス </returns>
    public PackageItemTableData get_clone()
    {
        PackageItemTableData buf = new PackageItemTableData();
        buf.PackageID_ = this.PackageID_;
		buf.ItemType_ = this.ItemType_;
		buf.ItemID_ = this.ItemID_;
		buf.ItemCount_ = this.ItemCount_;

        return buf;
    }

}
