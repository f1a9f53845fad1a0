/*
 * Declares the event reward row type and a loader that fills tables_ from EventRewardTable.bytes
 * under Application.persistentDataPath. When that file is missing or is not a JSON array, the rows
 * come from the base class's JSON instead. LoadAndCache must be called before any getter, and each
 * of the five base getters is overridden to read the typed row at the given index.
 */
using UnityEngine ;
using System.Collections.Generic ;
using System.Runtime.Serialization.Formatters.Binary ;
using System.IO ;

public class EventRewardTableData {
    /// <summary>
    /// -1 is the unset value for every field here, matching what the base getters return for a JSON
    /// null.
    /// </summary>
    public int EventRewardID_ = -1 ;
    public int EventID_ = -1 ;
    public int MinRank_ = -1 ;
    public int MaxRank_ = -1 ;
    public int ChestID_ = -1 ;

    public EventRewardTableData () {

    }

    /// <summary>
    /// Field-by-field copy of all five ints; callers that must change a row should take one through
    /// GetClone.
    /// </summary>
    public EventRewardTableData get_clone() {
        EventRewardTableData data = new EventRewardTableData () ;
        data.EventRewardID_ = EventRewardID_ ;
        data.EventID_ = EventID_ ;
        data.MinRank_ = MinRank_ ;
        data.MaxRank_ = MaxRank_ ;
        data.ChestID_ = ChestID_ ;
        return data ;
    }
}

public class EventRewardTableLoader : JSONEventRewardTableJsonLoader {

    public List<EventRewardTableData> tables_ ;
    public bool is_binary_load_ ;

    public EventRewardTableLoader () {

    }

    private object LoadBinaryData () {
        object obj = null ;
        string file_path = string.Empty ;
        file_path = string.Format ("{0}/EventRewardTable.bytes", Application.persistentDataPath) ;
        if (!string.IsNullOrEmpty (file_path) && File.Exists (file_path)) {
            using FileStream fs = File.OpenRead (file_path) ;
            byte[] bytes = new byte[(int)fs.Length] ;
            fs.Read (bytes, 0, (int)fs.Length) ;
            MemoryStream ms = new MemoryStream (bytes) ;
            BinaryFormatter formatter = new BinaryFormatter () ;
            formatter.Binder = new StringOnlyBinder () ;
            // The deserialized object is returned untyped; LoadAndCache only uses its ToString
            // text.
            obj = formatter.Deserialize (ms) ;
            fs.Close () ;
        }
        return obj ;
    }

    public override void LoadAndCache () {
        object binary_data = LoadBinaryData () ;
        // A missing file logs an error and loads JSON through the base class; the block below then
        // picks JsonData_ as the row source.
        if (binary_data == null) {
            Debug.LogError ("EventRewardTable.bytes Load Failed! - Auto Try Json Load!") ;
            base.LoadAndCache () ;
        }
        {  // rows from the cached binary, else from the Json resource
            List<object> binary_data_list = binary_data == null ? JsonData_ : MiniJSON.Json.Deserialize (binary_data.ToString ()) as List<object> ;
            if (binary_data_list == null) {
                Debug.LogError ("EventRewardTable.bytes Load Failed! - Auto Try Json Load!") ;
                base.LoadAndCache () ;
                binary_data_list = JsonData_ ;
            }
            is_binary_load_ = binary_data_list != JsonData_ ;
            tables_ = new List<EventRewardTableData> () ;

            // Each row needs all five keys and non-null numeric values; a gap throws during the
            // load rather than leaving a -1 behind.
            foreach (object data in binary_data_list) {
                Dictionary<string, object> data_dic = data as Dictionary<string, object> ;
                EventRewardTableData table = new EventRewardTableData () ;
                table.EventRewardID_ = (int)System.Convert.ChangeType (data_dic["EventRewardID"], typeof (int)) ;
                table.EventID_ = (int)System.Convert.ChangeType (data_dic["EventID"], typeof (int)) ;
                table.MinRank_ = (int)System.Convert.ChangeType (data_dic["MinRank"], typeof (int)) ;
                table.MaxRank_ = (int)System.Convert.ChangeType (data_dic["MaxRank"], typeof (int)) ;
                table.ChestID_ = (int)System.Convert.ChangeType (data_dic["ChestID"], typeof (int)) ;
                tables_.Add (table) ;
            }
        }
    }

    /// <summary>
    /// Get and the getters both index tables_ directly, so an index outside 0 to Count-1 throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public EventRewardTableData Get(int _index) {
        return tables_[_index] ;
    }

    public EventRewardTableData GetClone(int _index) {
        return tables_[_index].get_clone () ;
    }

    public override int GetEventRewardID(int _index) {
        return tables_[_index].EventRewardID_ ;
    }

    public override int GetEventID(int _index) {
        return tables_[_index].EventID_ ;
    }

    public override int GetMinRank(int _index) {
        return tables_[_index].MinRank_ ;
    }

    public override int GetMaxRank(int _index) {
        return tables_[_index].MaxRank_ ;
    }

    public override int GetChestID(int _index) {
        return tables_[_index].ChestID_ ;
    }
}
