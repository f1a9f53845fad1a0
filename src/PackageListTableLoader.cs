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
/// PackageListTable マスターローダクラス
/// </summary>
public class PackageListTableLoader : JSONPackageListTableJsonLoader
{
    //==============================================================================================
    // インスタンス変数
    //==============================================================================================
    /// <summary>
    /// PackageListTable リストデータ
    /// </summary>
    public List< PackageListTableData > tables_= null;
    /// <summary>
    /// バイナリ読み込み判定
    /// </summary>
    public bool is_binary_load_ = false;

  
    /// <summary>
    /// データバイナリ読み込みメソッド.
    /// </summary>
    /// <returns> object PackageListTableマスターデータ </returns>
    private object LoadBinaryData()
    {
        object tbl = null;
        string path = string.Empty;

		path = string.Format("{0}/PackageListTable.bytes", Application.persistentDataPath);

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
            Debug.LogError( "PackageListTable.bytes Load Failed! - Auto Try Json Load!" );
            base.LoadAndCache();
        }

        List<object> Datalist = tbl == null ? JsonData_ : MiniJSON.Json.Deserialize( tbl.ToString() ) as List<object>;
        if ( Datalist == null )
        {
            Debug.LogError( "PackageListTable.bytes Load Failed! - Auto Try Json Load!" );
            base.LoadAndCache();
            Datalist = JsonData_;
        }
        is_binary_load_ = Datalist != JsonData_;

        tables_ = new List< PackageListTableData >();
        foreach ( object item in Datalist )
        {
			Dictionary<string, object> dict = item as Dictionary<string, object>;
            PackageListTableData data = new PackageListTableData();

            data.PackageID_ = (int)System.Convert.ChangeType( dict["PackageID"], typeof( int ) );
            data.PrefabID_ = (string)System.Convert.ChangeType( dict["PrefabID"], typeof( string ) );

            tables_.Add( data );
        }    
    }


 	/// <summary>
	/// 特定のデータを返す.
	/// </summary>
	/// <param name="_index">インデックス番号</param>
    public PackageListTableData Get( int _index )
    {
        return tables_[ _index ];
    }
    
    /// <summary>
    /// 特定のデータのコピーを返す.
    /// </summary>
    /// <param name="_index">インデックス番号</param>
    public PackageListTableData GetClone( int _index )
    {
        return tables_[ _index ].get_clone();
    }
    
    public override int GetPackageID(int _index )
    {
        return tables_[_index].PackageID_;
    }
    public override string GetPrefabID(int _index )
    {
        return tables_[_index].PrefabID_;
    }

}
