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
/// PostMessageTable マスターローダクラス
/// </summary>
public class JSONPostMessageTableJsonLoader
{
    //==============================================================================================
    // インスタンス変数
    //==============================================================================================
    /// <summary>
    /// PostMessageTable JSON格納先
    /// </summary>
    public List< object > JsonData_= null;

  
    /// <summary>
    /// JSONPostMessageTableの読込
    /// </summary>
    private string LoadJsonText()
    {
        TextAsset data = Resources.Load( "JsonRes/JSONPostMessageTable" ) as TextAsset;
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
	/// PostIDフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した PostID値.</returns>
	public virtual int GetPostID( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "PostID" ];
        if ( buf == null )
        {
            return -1;
        }
        return (int)System.Convert.ChangeType( buf , typeof( int ) );
    }

    /// <summary>
	/// PostTitleフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した PostTitle値.</returns>
	public virtual int GetPostTitle( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "PostTitle" ];
        if ( buf == null )
        {
            return -1;
        }
        return (int)System.Convert.ChangeType( buf , typeof( int ) );
    }

    /// <summary>
	/// PostDetailフィールド値取得メソッド.
	/// </summary>
	/// <param name="_Index">取得対象のインデクス値.</param>
	/// <returns>取得した PostDetail値.</returns>
	public virtual int GetPostDetail( int _Index )
    {
        object buf = null;
        buf = ( JsonData_[ _Index ] as Dictionary<string, object> )[ "PostDetail" ];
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

		path = string.Format("{0}/PostMessageTable.bytes", Application.persistentDataPath);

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
            Debug.LogError( "PostMessageTable Save To Binary Failed!" );
            return;
        }
        
        save_to_binary(raw_text);
    }

}
