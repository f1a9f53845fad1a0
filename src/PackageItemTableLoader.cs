using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

#if FIREBASE
using Firebase;
using Firebase.Analytics;
using Firebase.Messaging;
#endif  // #if FIREBASE

/// <summary>
/// PackageItemTable マスターローダクラス
/// </summary>
public class PackageItemTableLoader : JSONPackageItemTableJsonLoader
{
    //==============================================================================================
    // インスタンス変数
    //==============================================================================================
    /// <summary>
    /// PackageItemTable リストデータ
    /// </summary>
    public List< PackageItemTableData > tables_= null;
    /// <summary>
    /// バイナリ読み込み判定
    /// </summary>
    public bool is_binary_load_ = false;

  
    /// <summary>
    /// データバイナリ読み込みメソッド.
    /// </summary>
    /// <returns> object PackageItemTableマスターデータ </returns>
    private object LoadBinaryData()
    {
        object tbl = null;
        string path = string.Empty;

		path = string.Format("{0}/PackageItemTable.bytes", Application.persistentDataPath);

        // アプリ領域からファイル取得
        if (!string.IsNullOrEmpty( path ) && File.Exists( path ))
        {
            using FileStream file = File.OpenRead(path);
            byte[] bytes = new byte[file.Length];
            file.Read(bytes, 0, (int)file.Length);

            // Jsonデータ変換
            MemoryStream ms = new MemoryStream(bytes);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Binder = new StringOnlyBinder();
            tbl = formatter.Deserialize(ms);

            file.Close();
        }

        return tbl;        
    }


    /// <summary>
    /// ロードメソッド.
    /// </summary>
    public override void LoadAndCache()
    {
        object tbl = LoadBinaryData();

        if ( tbl == null )
        {
            Debug.LogError( "PackageItemTable.bytes Load Failed! - Auto Try Json Load!" );
            base.LoadAndCache();
        }

        List<object> Datalist = tbl == null ? JsonData_ : MiniJSON.Json.Deserialize( tbl.ToString() ) as List<object>;
        if ( Datalist == null )
        {
            Debug.LogError( "PackageItemTable.bytes Load Failed! - Auto Try Json Load!" );
            base.LoadAndCache();
            Datalist = JsonData_;
        }
        is_binary_load_ = Datalist != JsonData_;

        tables_ = new List< PackageItemTableData >();
        foreach ( object item in Datalist )
        {
			Dictionary<string, object> dict = item as Dictionary<string, object>;
            PackageItemTableData data = new PackageItemTableData();

            data.PackageID_ = (int)System.Convert.ChangeType( dict["PackageID"], typeof( int ) );
            data.ItemType_ = (int)System.Convert.ChangeType( dict["ItemType"], typeof( int ) );
            data.ItemID_ = (int)System.Convert.ChangeType( dict["ItemID"], typeof( int ) );
            data.ItemCount_ = (int)System.Convert.ChangeType( dict["ItemCount"], typeof( int ) );

            tables_.Add( data );
        }    
    }


 	/// <summary>
	/// 特定のデータを返す.
	/// </summary>
	/// <param name="_index">インデックス番号</param>
    public PackageItemTableData Get( int _index )
    {
        return tables_[ _index ];
    }
    
    /// <summary>
    /// 特定のデータのコピーを返す.
    /// </summary>
    /// <param name="_index">インデックス番号</param>
    public PackageItemTableData GetClone( int _index )
    {
        return tables_[ _index ].get_clone();
    }
    
    public override int GetPackageID(int _index )
    {
        return tables_[_index].PackageID_;
    }
    public override int GetItemType(int _index )
    {
        return tables_[_index].ItemType_;
    }
    public override int GetItemID(int _index )
    {
        return tables_[_index].ItemID_;
    }
    public override int GetItemCount(int _index )
    {
        return tables_[_index].ItemCount_;
    }

}
