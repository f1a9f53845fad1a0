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
/// LeagueTable マスターローダクラス
/// </summary>
public class LeagueTableLoader : JSONLeagueTableJsonLoader
{
    //==============================================================================================
    // インスタンス変数
    //==============================================================================================
    /// <summary>
    /// LeagueTable リストデータ
    /// </summary>
    public List< LeagueTableData > tables_= null;
    /// <summary>
    /// バイナリ読み込み判定
    /// </summary>
    public bool is_binary_load_ = false;

  
    /// <summary>
    /// データバイナリ読み込みメソッド.
    /// </summary>
    /// <returns> object LeagueTableマスターデータ </returns>
    private object LoadBinaryData()
    {
        object tbl = null;
        string path = string.Empty;

		path = string.Format("{0}/LeagueTable.bytes", Application.persistentDataPath);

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
            Debug.LogError( "LeagueTable.bytes Load Failed! - Auto Try Json Load!" );
            base.LoadAndCache();
        }

        List<object> Datalist = tbl == null ? JsonData_ : MiniJSON.Json.Deserialize( tbl.ToString() ) as List<object>;
        if ( Datalist == null )
        {
            Debug.LogError( "LeagueTable.bytes Load Failed! - Auto Try Json Load!" );
            base.LoadAndCache();
            Datalist = JsonData_;
        }
        is_binary_load_ = Datalist != JsonData_;

        tables_ = new List< LeagueTableData >();
        foreach ( object item in Datalist )
        {
			Dictionary<string, object> dict = item as Dictionary<string, object>;
            LeagueTableData data = new LeagueTableData();

            data.LeagueID_ = (int)System.Convert.ChangeType( dict["LeagueID"], typeof( int ) );
            data.LeagueName_ = (int)System.Convert.ChangeType( dict["LeagueName"], typeof( int ) );
            data.LeagueOrder_ = (int)System.Convert.ChangeType( dict["LeagueOrder"], typeof( int ) );
            data.PromoteRank_ = (int)System.Convert.ChangeType( dict["PromoteRank"], typeof( int ) );
            data.DemoteRank_ = (int)System.Convert.ChangeType( dict["DemoteRank"], typeof( int ) );
            data.PromoteLeagueID_ = (int)System.Convert.ChangeType( dict["PromoteLeagueID"], typeof( int ) );
            data.DemoteLeagueID_ = (int)System.Convert.ChangeType( dict["DemoteLeagueID"], typeof( int ) );
            data.LeagueIcon_ = (string)System.Convert.ChangeType( dict["LeagueIcon"], typeof( string ) );

            tables_.Add( data );
        }    
    }


 	/// <summary>
	/// 特定のデータを返す.
	/// </summary>
	/// <param name="_index">インデックス番号</param>
    public LeagueTableData Get( int _index )
    {
        return tables_[ _index ];
    }
    
    /// <summary>
    /// 特定のデータのコピーを返す.
    /// </summary>
    /// <param name="_index">インデックス番号</param>
    public LeagueTableData GetClone( int _index )
    {
        return tables_[ _index ].get_clone();
    }
    
    public override int GetLeagueID(int _index )
    {
        return tables_[_index].LeagueID_;
    }
    public override int GetLeagueName(int _index )
    {
        return tables_[_index].LeagueName_;
    }
    public override int GetLeagueOrder(int _index )
    {
        return tables_[_index].LeagueOrder_;
    }
    public override int GetPromoteRank(int _index )
    {
        return tables_[_index].PromoteRank_;
    }
    public override int GetDemoteRank(int _index )
    {
        return tables_[_index].DemoteRank_;
    }
    public override int GetPromoteLeagueID(int _index )
    {
        return tables_[_index].PromoteLeagueID_;
    }
    public override int GetDemoteLeagueID(int _index )
    {
        return tables_[_index].DemoteLeagueID_;
    }
    public override string GetLeagueIcon(int _index )
    {
        return tables_[_index].LeagueIcon_;
    }

}
