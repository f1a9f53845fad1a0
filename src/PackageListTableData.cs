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
public class PackageListTableData
{
    /// <summary>
    /// フィールド定義 PackageID
    /// </summary>
	public int PackageID_ = -1;
    /// <summary>
    /// フィールド定義 PrefabID
    /// </summary>
	public string PrefabID_ = string.Empty;


    /// <summary>
    /// コピーメソッド
    /// </summary>
    /// <returns> クラスのコピー インスタンス </returns>
    public PackageListTableData get_clone()
    {
        PackageListTableData buf = new PackageListTableData();
        buf.PackageID_ = this.PackageID_;
		buf.PrefabID_ = this.PrefabID_;

        return buf;
    }

}
