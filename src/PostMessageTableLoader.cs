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
/// PostMessageTable マスターローダクラス
/// </summary>
public class PostMessageTableLoader : JSONPostMessageTableJsonLoader
{
    //==============================================================================================
    // インスタンス変数
    //==============================================================================================
    /// <summary>
    /// PostMessageTable リストデータ
    /// </summary>
    public List< PostMessageTableData > tables_= null;
    /// <summary>
    /// バイナリ読み込み判定
    /// </summary>
    public bool is_binary_load_ = false;

  
    /// <summary>
    /// データバイナリ読み込みメソッド.
    /// </summary>
    /// <returns> object PostMessageTableマスターデータ </returns>
    private object LoadBinaryData()
    {
        object tbl = null;
        string path = string.Empty;

		path = string.Format("{0}/PostMessageTable.bytes", Application.persistentDataPath);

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
            Debug.LogError( "PostMessageTable.bytes Load Failed! - Auto Try Json Load!" );
            base.LoadAndCache();
        }

        List<object> Datalist = tbl == null ? JsonData_ : MiniJSON.Json.Deserialize( tbl.ToString() ) as List<object>;
        if ( Datalist == null )
        {
            Debug.LogError( "PostMessageTable.bytes Load Failed! - Auto Try Json Load!" );
            base.LoadAndCache();
            Datalist = JsonData_;
        }
        is_binary_load_ = Datalist != JsonData_;

        tables_ = new List< PostMessageTableData >();
        foreach ( object item in Datalist )
        {
			Dictionary<string, object> dict = item as Dictionary<string, object>;
            PostMessageTableData data = new PostMessageTableData();

            data.PostID_ = (int)System.Convert.ChangeType( dict["PostID"], typeof( int ) );
            data.PostTitle_ = (int)System.Convert.ChangeType( dict["PostTitle"], typeof( int ) );
            data.PostDetail_ = (int)System.Convert.ChangeType( dict["PostDetail"], typeof( int ) );

            tables_.Add( data );
        }    
    }


 	/// <summary>
	/// 特定のデータを返す.
	/// </summary>
	/// <param name="_index">インデックス番号</param>
    public PostMessageTableData Get( int _index )
    {
        return tables_[ _index ];
    }
    
    /// <summary>
    /// 特定のデータのコピーを返す.
    /// </summary>
    /// <param name="_index">インデックス番号</param>
    public PostMessageTableData GetClone( int _index )
    {
        return tables_[ _index ].get_clone();
    }
    
    public override int GetPostID(int _index )
    {
        return tables_[_index].PostID_;
    }
    public override int GetPostTitle(int _index )
    {
        return tables_[_index].PostTitle_;
    }
    public override int GetPostDetail(int _index )
    {
        return tables_[_index].PostDetail_;
    }

}
