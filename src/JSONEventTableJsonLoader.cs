/*
 * Parses the JsonRes/JSONEventTable resource into JsonData_ row dictionaries and reads eleven int
 * columns and one string column by row index. LoadAndCache has to be called before any getter.
 * Every getter turns a JSON null into a default, -1 or string.Empty, rather than throwing.
 * save_to_binary copies the raw text to EventTable.bytes under Application.persistentDataPath,
 * which EventTableLoader reads in place of the resource when present.
 */
using UnityEngine ;
using System.Collections.Generic ;
using System.IO ;
using System.Runtime.Serialization.Formatters.Binary ;

public class JSONEventTableJsonLoader {

    public List<object> JsonData_ ;

    public JSONEventTableJsonLoader() {
        
    }

    /// <summary>
    /// The as-cast gives null for a missing or non-text asset, so the .text access throws
    /// NullReferenceException rather than returning empty text.
    /// </summary>
    private string LoadJsonText() {
        TextAsset jsonText = Resources.Load ("JsonRes/JSONEventTable") as TextAsset;
        return jsonText.text ;
    }

    /// <summary>
    /// Each call reloads and reparses the asset, replacing JsonData_; a document whose top level is
    /// not an array leaves it null.
    /// </summary>
    public virtual void LoadAndCache() {
        JsonData_ = MiniJSON.Json.Deserialize (LoadJsonText ()) as List<object>;
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an absent column, and the list throws
    /// ArgumentOutOfRangeException for a bad row. So -1 only ever stands for a JSON null that is
    /// present.
    /// </summary>
    public virtual int GetEventID( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "EventID" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        // Convert.ChangeType accepts any IConvertible value, so a string cell such as "15" also
        // converts to 15, while "abc" throws FormatException.
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetEventCategory( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "EventCategory" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetEventCycle( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "EventCycle" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetEventName( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "EventName" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetEventDetail( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "EventDetail" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetMinCondition( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "MinCondition" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetParticipationCount( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "ParticipationCount" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetParticipationRewardType( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "ParticipationRewardType" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetParticipationRewardID( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "ParticipationRewardID" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetParticipationRewardCount( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "ParticipationRewardCount" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetPostID( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "PostID" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    /// <summary>
    /// Returns string.Empty, not null, for a JSON null cell.
    /// </summary>
    public virtual string GetEventImage( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "EventImage" ]; 
        if( cacheObj == null ) {
            return string.Empty ;
        }
                     
        // A number cell converts to its text, for example 12 to "12", instead of failing.
        return (string)System.Convert.ChangeType (cacheObj, typeof (string));
    }

    /// <summary>
    /// Creates or overwrites EventTable.bytes and writes the string as one BinaryFormatter object.
    /// EventTableLoader decodes that object and parses its ToString text as JSON.
    /// </summary>
    public void save_to_binary(string _data_string) {
        string file_path = string.Empty ;
        file_path = string.Format ("{0}/EventTable.bytes", Application.persistentDataPath) ;

        BinaryFormatter formatter = new BinaryFormatter() ;
        using FileStream fs = File.Create (file_path) ;
        formatter.Serialize (fs, _data_string) ;
        fs.Close () ;
    }

    /// <summary>
    /// Logs an error and writes nothing when the asset text is empty; a missing asset instead
    /// throws inside LoadJsonText before this check.
    /// </summary>
    public void save_to_binary() {
        string json_text = LoadJsonText () ;
        if(string.IsNullOrEmpty (json_text)) {
            Debug.LogError ("EventTable Save To Binary Failed!") ;
            return ;
        }
        save_to_binary (json_text) ;
    }
}
