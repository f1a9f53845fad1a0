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
/// QuestTable マスターローダクラス
/// </summary>
public class JSONQuestTableJsonLoader
{
    //==============================================================================================
    // インスタンス変数
    //==============================================================================================
    /// <summary>
    /// QuestTable JSON格納先
    /// </summary>
    public List< object > JsonData_= null;

  
    /// <summary>
    /// JSONQuestTableの読込
    /// </summary>
    private string LoadJsonText()
    {
        TextAsset data = Resources.Load( "JsonRes/JSONQuestTable" ) as TextAsset;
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
	/// QuestIDフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した QuestID値.</returns>
	public virtual int GetQuestID( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "QuestID" ];
        if ( buf == null )
        {
            return -1;
        }
        return (int)System.Convert.ChangeType( buf , typeof( int ) );
    }

    /// <summary>
	/// Activeフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した Active値.</returns>
	public virtual bool GetActive( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "Active" ];
        if ( buf == null )
        {
            return false;
        }
        return (bool)System.Convert.ChangeType( buf , typeof( bool ) );
    }

    /// <summary>
	/// QuestStepフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した QuestStep値.</returns>
	public virtual int GetQuestStep( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "QuestStep" ];
        if ( buf == null )
        {
            return -1;
        }
        return (int)System.Convert.ChangeType( buf , typeof( int ) );
    }

    /// <summary>
	/// Categoryフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した Category値.</returns>
	public virtual int GetCategory( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "Category" ];
        if ( buf == null )
        {
            return -1;
        }
        return (int)System.Convert.ChangeType( buf , typeof( int ) );
    }

    /// <summary>
	/// QuestTypeフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した QuestType値.</returns>
	public virtual int GetQuestType( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "QuestType" ];
        if ( buf == null )
        {
            return -1;
        }
        return (int)System.Convert.ChangeType( buf , typeof( int ) );
    }

    /// <summary>
	/// QuestTitleフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した QuestTitle値.</returns>
	public virtual int GetQuestTitle( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "QuestTitle" ];
        if ( buf == null )
        {
            return -1;
        }
        return (int)System.Convert.ChangeType( buf , typeof( int ) );
    }

    /// <summary>
	/// QuestDescriptionフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した QuestDescription値.</returns>
	public virtual int GetQuestDescription( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "QuestDescription" ];
        if ( buf == null )
        {
            return -1;
        }
        return (int)System.Convert.ChangeType( buf , typeof( int ) );
    }

    /// <summary>
	/// QuestCountフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した QuestCount値.</returns>
	public virtual int GetQuestCount( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "QuestCount" ];
        if ( buf == null )
        {
            return -1;
        }
        return (int)System.Convert.ChangeType( buf , typeof( int ) );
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
	/// QuestIconフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した QuestIcon値.</returns>
	public virtual string GetQuestIcon( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "QuestIcon" ];
        if ( buf == null )
        {
            return string.Empty;
        }
        return (string)System.Convert.ChangeType( buf , typeof( string ) );
    }

    /// <summary>
	/// NextQuestIDフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した NextQuestID値.</returns>
	public virtual int GetNextQuestID( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "NextQuestID" ];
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

		path = string.Format("{0}/QuestTable.bytes", Application.persistentDataPath);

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
            Debug.LogError( "QuestTable Save To Binary Failed!" );
            return;
        }
        
        save_to_binary(raw_text);
    }

}
