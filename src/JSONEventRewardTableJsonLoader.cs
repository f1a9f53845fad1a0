/*
 * Parses the JsonRes/JSONEventRewardTable resource into JsonData_ row dictionaries and reads five
 * int columns by row index, returning -1 for a JSON null. save_to_binary writes the raw text to
 * EventRewardTable.bytes under Application.persistentDataPath for EventRewardTableLoader to read.
 */
using UnityEngine ;
using System.Collections.Generic ;
using System.IO ;
using System.Runtime.Serialization.Formatters.Binary ;

public class JSONEventRewardTableJsonLoader {

    public List<object> JsonData_ ;

    public JSONEventRewardTableJsonLoader() {
        
    }

    private string LoadJsonText() {
        TextAsset jsonText = Resources.Load ("JsonRes/JSONEventRewardTable") as TextAsset;
        return jsonText.text ;
    }

    /// <summary>
    /// Must run before any getter; a non-array document leaves JsonData_ null, and the getters then
    /// throw NullReferenceException.
    /// </summary>
    public virtual void LoadAndCache() {
        JsonData_ = MiniJSON.Json.Deserialize (LoadJsonText ()) as List<object>;
    }

    /// <summary>
    /// The row and the key must both exist or the lookup throws; the -1 path covers only a key
    /// whose value is a JSON null.
    /// </summary>
    public virtual int GetEventRewardID( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "EventRewardID" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        // A fractional number rounds to even, so 4.5 gives 4; a number beyond the int range throws
        // OverflowException.
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetEventID( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "EventID" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetMinRank( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "MinRank" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetMaxRank( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "MaxRank" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetChestID( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "ChestID" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    /// <summary>
    /// Overwrites EventRewardTable.bytes with the string serialized by BinaryFormatter; no JSON
    /// check is made, so any text passed in is cached as it is.
    /// </summary>
    public void save_to_binary(string _data_string) {
        string file_path = string.Empty ;
        file_path = string.Format ("{0}/EventRewardTable.bytes", Application.persistentDataPath) ;

        BinaryFormatter formatter = new BinaryFormatter() ;
        using FileStream fs = File.Create (file_path) ;
        formatter.Serialize (fs, _data_string) ;
        fs.Close () ;
    }

    /// <summary>
    /// Logs and skips writing when the asset text is empty, so an existing cache file is left
    /// untouched in that case.
    /// </summary>
    public void save_to_binary() {
        string json_text = LoadJsonText () ;
        if(string.IsNullOrEmpty (json_text)) {
            Debug.LogError ("EventRewardTable Save To Binary Failed!") ;
            return ;
        }
        save_to_binary (json_text) ;
    }
}
