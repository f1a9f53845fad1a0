/*
 * Declares the event row type, with eleven int columns and one image string, and a loader that
 * fills tables_ with these rows. LoadAndCache prefers EventTable.bytes under
 * Application.persistentDataPath, which holds the JSON text as a serialized string. It falls back
 * to the base class's JsonData_ when that file is missing or its text is not a JSON array. Every
 * base getter, including the string one, is overridden to read the typed row, so LoadAndCache must
 * run before any of them.
 */
using UnityEngine ;
using System.Collections.Generic ;
using System.Runtime.Serialization.Formatters.Binary ;
using System.IO ;

public class EventTableData {
    public int EventID_ = -1 ;
    public int EventCategory_ = -1 ;
    public int EventCycle_ = -1 ;
    public int EventName_ = -1 ;
    public int EventDetail_ = -1 ;
    public int MinCondition_ = -1 ;
    public int ParticipationCount_ = -1 ;
    public int ParticipationRewardType_ = -1 ;
    public int ParticipationRewardID_ = -1 ;
    public int ParticipationRewardCount_ = -1 ;
    public int PostID_ = -1 ;
    /// <summary>
    /// Starts empty rather than null, mirroring the base getter's string.Empty for a JSON null,
    /// though the load below can still store null here.
    /// </summary>
    public string EventImage_ = string.Empty ;

    public EventTableData () {

    }

    /// <summary>
    /// Copies all twelve fields; the string is shared by reference, which changes nothing for
    /// callers since strings are immutable.
    /// </summary>
    public EventTableData get_clone() {
        EventTableData data = new EventTableData () ;
        data.EventID_ = EventID_ ;
        data.EventCategory_ = EventCategory_ ;
        data.EventCycle_ = EventCycle_ ;
        data.EventName_ = EventName_ ;
        data.EventDetail_ = EventDetail_ ;
        data.MinCondition_ = MinCondition_ ;
        data.ParticipationCount_ = ParticipationCount_ ;
        data.ParticipationRewardType_ = ParticipationRewardType_ ;
        data.ParticipationRewardID_ = ParticipationRewardID_ ;
        data.ParticipationRewardCount_ = ParticipationRewardCount_ ;
        data.PostID_ = PostID_ ;
        data.EventImage_ = EventImage_ ;
        return data ;
    }
}

public class EventTableLoader : JSONEventTableJsonLoader {

    public List<EventTableData> tables_ ;
    public bool is_binary_load_ ;

    public EventTableLoader () {

    }

    /// <summary>
    /// An absent file gives null and the JSON path. A present file is read fully into a byte array
    /// before the formatter decodes it from memory.
    /// </summary>
    private object LoadBinaryData () {
        object obj = null ;
        string file_path = string.Empty ;
        file_path = string.Format ("{0}/EventTable.bytes", Application.persistentDataPath) ;
        if (!string.IsNullOrEmpty (file_path) && File.Exists (file_path)) {
            using FileStream fs = File.OpenRead (file_path) ;
            byte[] bytes = new byte[(int)fs.Length] ;
            fs.Read (bytes, 0, (int)fs.Length) ;
            MemoryStream ms = new MemoryStream (bytes) ;
            BinaryFormatter formatter = new BinaryFormatter () ;
            formatter.Binder = new StringOnlyBinder () ;
            obj = formatter.Deserialize (ms) ;
            fs.Close () ;
        }
        return obj ;
    }

    public override void LoadAndCache () {
        object binary_data = LoadBinaryData () ;
        if (binary_data == null) {
            Debug.LogError ("EventTable.bytes Load Failed! - Auto Try Json Load!") ;
            // Fills JsonData_ from the Resources JSON so the block below can use it as the row
            // source.
            base.LoadAndCache () ;
        }
        {  // rows from the cached binary, else from the Json resource
            // The cached branch parses the deserialized string's text; if it is not an array the
            // as-cast gives null and the check below falls back to JSON.
            List<object> binary_data_list = binary_data == null ? JsonData_ : MiniJSON.Json.Deserialize (binary_data.ToString ()) as List<object> ;
            if (binary_data_list == null) {
                Debug.LogError ("EventTable.bytes Load Failed! - Auto Try Json Load!") ;
                base.LoadAndCache () ;
                binary_data_list = JsonData_ ;
            }
            // False whenever the rows came from JsonData_; true only for the cached file.
            is_binary_load_ = binary_data_list != JsonData_ ;
            tables_ = new List<EventTableData> () ;

            // Each row must contain all twelve keys, or the indexer throws KeyNotFoundException
            // and leaves tables_ partly filled.
            foreach (object data in binary_data_list) {
                Dictionary<string, object> data_dic = data as Dictionary<string, object> ;
                EventTableData table = new EventTableData () ;
                table.EventID_ = (int)System.Convert.ChangeType (data_dic["EventID"], typeof (int)) ;
                table.EventCategory_ = (int)System.Convert.ChangeType (data_dic["EventCategory"], typeof (int)) ;
                table.EventCycle_ = (int)System.Convert.ChangeType (data_dic["EventCycle"], typeof (int)) ;
                table.EventName_ = (int)System.Convert.ChangeType (data_dic["EventName"], typeof (int)) ;
                table.EventDetail_ = (int)System.Convert.ChangeType (data_dic["EventDetail"], typeof (int)) ;
                table.MinCondition_ = (int)System.Convert.ChangeType (data_dic["MinCondition"], typeof (int)) ;
                // A fractional value such as 3.5 converts to 4 and 2.5 to 2, since Convert rounds
                // to even; a JSON null throws InvalidCastException.
                table.ParticipationCount_ = (int)System.Convert.ChangeType (data_dic["ParticipationCount"], typeof (int)) ;
                table.ParticipationRewardType_ = (int)System.Convert.ChangeType (data_dic["ParticipationRewardType"], typeof (int)) ;
                table.ParticipationRewardID_ = (int)System.Convert.ChangeType (data_dic["ParticipationRewardID"], typeof (int)) ;
                table.ParticipationRewardCount_ = (int)System.Convert.ChangeType (data_dic["ParticipationRewardCount"], typeof (int)) ;
                table.PostID_ = (int)System.Convert.ChangeType (data_dic["PostID"], typeof (int)) ;
                // Converting a JSON null to string gives null, not string.Empty, so GetEventImage
                // can return null for rows loaded here.
                table.EventImage_ = (string)System.Convert.ChangeType (data_dic["EventImage"], typeof (string)) ;
                tables_.Add (table) ;
            }
        }
    }

    /// <summary>
    /// Returns the shared row object; edit a GetClone copy instead when the cached row must stay
    /// unchanged.
    /// </summary>
    public EventTableData Get(int _index) {
        return tables_[_index] ;
    }

    public EventTableData GetClone(int _index) {
        return tables_[_index].get_clone () ;
    }

    public override int GetEventID(int _index) {
        return tables_[_index].EventID_ ;
    }

    public override int GetEventCategory(int _index) {
        return tables_[_index].EventCategory_ ;
    }

    public override int GetEventCycle(int _index) {
        return tables_[_index].EventCycle_ ;
    }

    public override int GetEventName(int _index) {
        return tables_[_index].EventName_ ;
    }

    public override int GetEventDetail(int _index) {
        return tables_[_index].EventDetail_ ;
    }

    public override int GetMinCondition(int _index) {
        return tables_[_index].MinCondition_ ;
    }

    public override int GetParticipationCount(int _index) {
        return tables_[_index].ParticipationCount_ ;
    }

    public override int GetParticipationRewardType(int _index) {
        return tables_[_index].ParticipationRewardType_ ;
    }

    public override int GetParticipationRewardID(int _index) {
        return tables_[_index].ParticipationRewardID_ ;
    }

    public override int GetParticipationRewardCount(int _index) {
        return tables_[_index].ParticipationRewardCount_ ;
    }

    public override int GetPostID(int _index) {
        return tables_[_index].PostID_ ;
    }

    public override string GetEventImage(int _index) {
        return tables_[_index].EventImage_ ;
    }
}
