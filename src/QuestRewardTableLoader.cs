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
/// QuestRewardTable マスターローダクラス
/// </summary>
public class QuestRewardTableLoader : JSONQuestRewardTableJsonLoader
{
    //==============================================================================================
    // インスタンス変数
    //==============================================================================================
    /// <summary>
    /// QuestRewardTable リストデータ
    /// </summary>
    public List< QuestRewardTableData > tables_= null;
    /// <summary>
    /// バイナリ読み込み判定
    /// </summary>
    public bool is_binary_load_ = false;

  
    /// <summary>
    /// データバイナリ読み込みメソッド.
    /// </summary>
    /// <returns> object QuestRewardTableマスターデータ </returns>
    private object LoadBinaryData()
    {
        object tbl = null;
        string path = string.Empty;

		path = string.Format("{0}/QuestRewardTable.bytes", Application.persistentDataPath);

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
            Debug.LogError( "QuestRewardTable.bytes Load Failed! - Auto Try Json Load!" );
            base.LoadAndCache();
        }

        List<object> Datalist = tbl == null ? JsonData_ : MiniJSON.Json.Deserialize( tbl.ToString() ) as List<object>;
        if ( Datalist == null )
        {
            Debug.LogError( "QuestRewardTable.bytes Load Failed! - Auto Try Json Load!" );
            base.LoadAndCache();
            Datalist = JsonData_;
        }
        is_binary_load_ = Datalist != JsonData_;

        tables_ = new List< QuestRewardTableData >();
        foreach ( object item in Datalist )
        {
			Dictionary<string, object> dict = item as Dictionary<string, object>;
            QuestRewardTableData data = new QuestRewardTableData();

            data.QuestRewardID_ = (int)System.Convert.ChangeType( dict["QuestRewardID"], typeof( int ) );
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
    public QuestRewardTableData Get( int _index )
    {
        return tables_[ _index ];
    }
    
    /// <summary>
    /// 特定のデータのコピーを返す.
    /// </summary>
    /// <param name="_index">インデックス番号</param>
    public QuestRewardTableData GetClone( int _index )
    {
        return tables_[ _index ].get_clone();
    }
    
    public override int GetQuestRewardID(int _index )
    {
        return tables_[_index].QuestRewardID_;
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
