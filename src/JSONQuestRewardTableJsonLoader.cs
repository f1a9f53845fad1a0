using System;
using System.Collections.Generic;
using System.IO;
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
public class JSONQuestRewardTableJsonLoader
{
    //==============================================================================================
    // インスタンス変数
    //==============================================================================================
    /// <summary>
    /// QuestRewardTable JSON格納先
    /// </summary>
    public List< object > JsonData_= null;

  
    /// <summary>
    /// JSONQuestRewardTableの読込
    /// </summary>
    private string LoadJsonText()
    {
        TextAsset data = Resources.Load( "JsonRes/JSONQuestRewardTable" ) as TextAsset;
        return data.text;
    }
    
    
    /// <summary>
    /// ロードメソッド.
    /// </summary>
    public virtual void LoadAndCache()
    {
        JsonData_ = MiniJSON.Json.Deserialize( LoadJsonText() ) as List< object >;
    }
    
    /// <summary>
	/// QuestRewardIDフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した QuestRewardID値.</returns>
	public virtual int GetQuestRewardID( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "QuestRewardID" ];
        if ( buf == null )
        {
            return -1;
        }
        return (int)System.Convert.ChangeType( buf , typeof( int ) );
    }

    /// <summary>
	/// ItemTypeフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した ItemType値.</returns>
	public virtual int GetItemType( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "ItemType" ];
        if ( buf == null )
        {
            return -1;
        }
        return (int)System.Convert.ChangeType( buf , typeof( int ) );
    }

    /// <summary>
	/// ItemIDフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した ItemID値.</returns>
	public virtual int GetItemID( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "ItemID" ];
        if ( buf == null )
        {
            return -1;
        }
        return (int)System.Convert.ChangeType( buf , typeof( int ) );
    }

    /// <summary>
	/// ItemCountフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した ItemCount値.</returns>
	public virtual int GetItemCount( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "ItemCount" ];
        if ( buf == null )
        {
            return -1;
        }
        return (int)System.Convert.ChangeType( buf , typeof( int ) );
    }
    
    /// <summary>
    /// アプリ領域Binary保存メソッド
    /// </summary>
    /// <param name="_data_string">json文字列</param>
    public void save_to_binary(string _data_string)
    {
        // アプリ領域のパス取得
        string path = string.Empty;

		path = string.Format("{0}/QuestRewardTable.bytes", Application.persistentDataPath);

        // Json文字列からバイナリ変換
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter =
                                        new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        using FileStream file = File.Create(path);
        formatter.Serialize(file, _data_string);
        file.Close();
    }
    
    /// <summary>
    /// アプリ領域Binary保存メソッド
    /// </summary>
    public void save_to_binary()
    {
        string raw_text = LoadJsonText();
           
        if ( string.IsNullOrEmpty( raw_text ) )
        {
            Debug.LogError( "QuestRewardTable Save To Binary Failed!" );
            return;
        }
        
        save_to_binary(raw_text);
    }

}
