/*
 * Loads the common settings table from the Resources asset JsonRes/JSONCommonTable, parses it with
 * MiniJSON into row dictionaries held in JsonData_, and answers each column by row index. Callers
 * must run LoadAndCache before any getter. save_to_binary writes the same raw JSON text,
 * serialized as a string with BinaryFormatter, to CommonTable.bytes under
 * Application.persistentDataPath. CommonTableLoader reads that file on its next load.
 */
using UnityEngine ;
using System.Collections.Generic ;
using System.IO ;
using System.Runtime.Serialization.Formatters.Binary ;

public class JSONCommonTableJsonLoader {

    /// <summary>
    /// Null until LoadAndCache runs, and still null afterwards if the parsed JSON is not a
    /// top-level array.
    /// </summary>
    public List<object> JsonData_ ;

    public JSONCommonTableJsonLoader() {
        
    }

    /// <summary>
    /// The as-cast gives null for a missing or non-text asset, so jsonText.text then throws
    /// NullReferenceException instead of returning an empty string.
    /// </summary>
    private string LoadJsonText() {
        TextAsset jsonText = Resources.Load ("JsonRes/JSONCommonTable") as TextAsset;
        return jsonText.text ;
    }

    /// <summary>
    /// Virtual so a subclass can build typed rows; each call re-reads and re-parses the asset and
    /// replaces JsonData_.
    /// </summary>
    public virtual void LoadAndCache() {
        JsonData_ = MiniJSON.Json.Deserialize (LoadJsonText ()) as List<object>;
    }

    /// <summary>
    /// Looks up row _Index and then the column key in its dictionary. An out-of-range index or a
    /// missing key throws; only a key present with a JSON null gives -1. Any other value goes
    /// through Convert.ChangeType, so 7 gives 7 and 2.5 gives 2.
    /// </summary>
    public virtual int GetFreeChestAdOpenCount( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "FreeChestAdOpenCount" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetFreeChestAdOpenRate( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "FreeChestAdOpenRate" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetAdChestTimeCut( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "AdChestTimeCut" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetTutoReward_Gold( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "TutoReward_Gold" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetTutoReward_Jewel( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "TutoReward_Jewel" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetTutoReward_Char_1( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "TutoReward_Char_1" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetTutoReward_Char_2( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "TutoReward_Char_2" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetMultiMatch_Level( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "MultiMatch_Level" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetBeginner_Level( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "Beginner_Level" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    /// <summary>
    /// Same lookup as the int getters, with false for a JSON null. A number converts to true when
    /// nonzero, and a string must spell true or false.
    /// </summary>
    public virtual bool GetisTimeZoneUse( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "isTimeZoneUse" ]; 
        if( cacheObj == null) {
            return false;
        } 
                     
        return (bool)System.Convert.ChangeType (cacheObj, typeof (bool));
    }

    public virtual int GetBot_LowerTier_Trophy( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "Bot_LowerTier_Trophy" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    public virtual int GetBot_UpperTier_Trophy( int _Index ) {
        object cacheObj = null ;

        cacheObj = (JsonData_[ _Index ] as Dictionary<string, object>) [ "Bot_UpperTier_Trophy" ]; 
        if( cacheObj == null) {
            return -1;
        } 
                     
        return (int)System.Convert.ChangeType (cacheObj, typeof (int));
    }

    /// <summary>
    /// File.Create replaces any existing CommonTable.bytes, and the whole string is written as one
    /// serialized object. LoadBinaryData in CommonTableLoader decodes it back into the same text.
    /// </summary>
    public void save_to_binary(string _data_string) {
        string file_path = string.Empty ;
        file_path = string.Format ("{0}/CommonTable.bytes", Application.persistentDataPath) ;

        BinaryFormatter formatter = new BinaryFormatter() ;
        using FileStream fs = File.Create (file_path) ;
        formatter.Serialize (fs, _data_string) ;
        fs.Close () ;
    }

    /// <summary>
    /// Reads the bundled JSON text and caches it to disk. An empty asset is logged and nothing is
    /// written, but a missing asset throws inside LoadJsonText first.
    /// </summary>
    public void save_to_binary() {
        string json_text = LoadJsonText () ;
        if(string.IsNullOrEmpty (json_text)) {
            Debug.LogError ("CommonTable Save To Binary Failed!") ;
            return ;
        }
        save_to_binary (json_text) ;
    }
}
