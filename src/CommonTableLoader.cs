/*
 * Declares the common settings row type and a loader that fills a list of such rows. The loader
 * prefers CommonTable.bytes under Application.persistentDataPath and otherwise uses the JSON the
 * base class parses into JsonData_. The bytes file holds the JSON text as a serialized string, as
 * the base save_to_binary writes it, so both sources go through one MiniJSON parse and one
 * field-by-field conversion. Every base getter is overridden to read the typed row at the given
 * index.
 */
using UnityEngine ;
using System.Collections.Generic ;
using System.Runtime.Serialization.Formatters.Binary ;
using System.IO ;

public class CommonTableData {
    public bool isTimeZoneUse_ ;
    public int FreeChestAdOpenCount_ = -1 ;
    public int FreeChestAdOpenRate_ = -1 ;
    public int AdChestTimeCut_ = -1 ;
    public int TutoReward_Gold_ = -1 ;
    public int TutoReward_Jewel_ = -1 ;
    public int TutoReward_Char_1_ = -1 ;
    public int TutoReward_Char_2_ = -1 ;
    public int MultiMatch_Level_ = -1 ;
    public int Beginner_Level_ = -1 ;
    public int Bot_LowerTier_Trophy_ = -1 ;
    public int Bot_UpperTier_Trophy_ = -1 ;

    public CommonTableData () {

    }

    /// <summary>
    /// Copies all twelve fields into a new row, so edits to the copy never reach the cached row;
    /// every field is a bool or int, so nothing is shared.
    /// </summary>
    public CommonTableData get_clone() {
        CommonTableData data = new CommonTableData () ;
        data.FreeChestAdOpenCount_ = FreeChestAdOpenCount_ ;
        data.FreeChestAdOpenRate_ = FreeChestAdOpenRate_ ;
        data.AdChestTimeCut_ = AdChestTimeCut_ ;
        data.TutoReward_Gold_ = TutoReward_Gold_ ;
        data.TutoReward_Jewel_ = TutoReward_Jewel_ ;
        data.TutoReward_Char_1_ = TutoReward_Char_1_ ;
        data.TutoReward_Char_2_ = TutoReward_Char_2_ ;
        data.MultiMatch_Level_ = MultiMatch_Level_ ;
        data.Beginner_Level_ = Beginner_Level_ ;
        data.isTimeZoneUse_ = isTimeZoneUse_ ;
        data.Bot_LowerTier_Trophy_ = Bot_LowerTier_Trophy_ ;
        data.Bot_UpperTier_Trophy_ = Bot_UpperTier_Trophy_ ;
        return data ;
    }
}

public class CommonTableLoader : JSONCommonTableJsonLoader {

    public List<CommonTableData> tables_ ;
    public bool is_binary_load_ ;

    public CommonTableLoader () {

    }

    private object LoadBinaryData () {
        object obj = null ;
        string file_path = string.Empty ;
        file_path = string.Format ("{0}/CommonTable.bytes", Application.persistentDataPath) ;
        if (!string.IsNullOrEmpty (file_path) && File.Exists (file_path)) {
            using FileStream fs = File.OpenRead (file_path) ;
            byte[] bytes = new byte[(int)fs.Length] ;
            fs.Read (bytes, 0, (int)fs.Length) ;
            MemoryStream ms = new MemoryStream (bytes) ;
            BinaryFormatter formatter = new BinaryFormatter () ;
            formatter.Binder = new StringOnlyBinder () ;
            // A corrupt or unreadable file throws here, and nothing in LoadAndCache catches it.
            // The JSON fallback therefore runs only when the file is absent or parses to something
            // other than a JSON array.
            obj = formatter.Deserialize (ms) ;
            fs.Close () ;
        }
        return obj ;
    }

    public override void LoadAndCache () {
        object binary_data = LoadBinaryData () ;
        if (binary_data == null) {
            Debug.LogError ("CommonTable.bytes Load Failed! - Auto Try Json Load!") ;
            base.LoadAndCache () ;
        }
        {  // rows from the cached binary, else from the Json resource
            // ToString turns the deserialized string back into JSON text; a result that is not a
            // JSON array becomes null through the as-cast.
            List<object> binary_data_list = binary_data == null ? JsonData_ : MiniJSON.Json.Deserialize (binary_data.ToString ()) as List<object> ;
            // Runs both when the cached text is not an array and when the earlier JSON fallback
            // left JsonData_ null. In that second case the base load is repeated and the error is
            // logged twice.
            if (binary_data_list == null) {
                Debug.LogError ("CommonTable.bytes Load Failed! - Auto Try Json Load!") ;
                base.LoadAndCache () ;
                binary_data_list = JsonData_ ;
            }
            // Set by reference comparison, so it is true only for rows parsed from the cached
            // file.
            is_binary_load_ = binary_data_list != JsonData_ ;
            tables_ = new List<CommonTableData> () ;

            // Every column is read through the dictionary indexer, so a row missing any key throws
            // KeyNotFoundException and aborts the load. A JSON null throws InvalidCastException
            // because it cannot become an int or bool, so unlike the base getters there is no -1
            // or false fallback.
            foreach (object data in binary_data_list) {
                Dictionary<string, object> data_dic = data as Dictionary<string, object> ;
                CommonTableData table = new CommonTableData () ;
                // Convert.ChangeType turns a number such as 12 into 12 and rounds a fractional one
                // to the nearest even integer, so 2.5 gives 2. A value past the int range throws
                // OverflowException.
                table.FreeChestAdOpenCount_ = (int)System.Convert.ChangeType (data_dic["FreeChestAdOpenCount"], typeof (int)) ;
                table.FreeChestAdOpenRate_ = (int)System.Convert.ChangeType (data_dic["FreeChestAdOpenRate"], typeof (int)) ;
                table.AdChestTimeCut_ = (int)System.Convert.ChangeType (data_dic["AdChestTimeCut"], typeof (int)) ;
                table.TutoReward_Gold_ = (int)System.Convert.ChangeType (data_dic["TutoReward_Gold"], typeof (int)) ;
                table.TutoReward_Jewel_ = (int)System.Convert.ChangeType (data_dic["TutoReward_Jewel"], typeof (int)) ;
                table.TutoReward_Char_1_ = (int)System.Convert.ChangeType (data_dic["TutoReward_Char_1"], typeof (int)) ;
                table.TutoReward_Char_2_ = (int)System.Convert.ChangeType (data_dic["TutoReward_Char_2"], typeof (int)) ;
                table.MultiMatch_Level_ = (int)System.Convert.ChangeType (data_dic["MultiMatch_Level"], typeof (int)) ;
                table.Beginner_Level_ = (int)System.Convert.ChangeType (data_dic["Beginner_Level"], typeof (int)) ;
                // A bool cell stays as it is and a number converts to true when nonzero. A string
                // must read true or false, in any case, or the conversion throws FormatException.
                table.isTimeZoneUse_ = (bool)System.Convert.ChangeType (data_dic["isTimeZoneUse"], typeof (bool)) ;
                table.Bot_LowerTier_Trophy_ = (int)System.Convert.ChangeType (data_dic["Bot_LowerTier_Trophy"], typeof (int)) ;
                table.Bot_UpperTier_Trophy_ = (int)System.Convert.ChangeType (data_dic["Bot_UpperTier_Trophy"], typeof (int)) ;
                tables_.Add (table) ;
            }
        }
    }

    public CommonTableData Get(int _index) {
        return tables_[_index] ;
    }

    public CommonTableData GetClone(int _index) {
        return tables_[_index].get_clone () ;
    }

    public override int GetFreeChestAdOpenCount(int _index) {
        return tables_[_index].FreeChestAdOpenCount_ ;
    }

    public override int GetFreeChestAdOpenRate(int _index) {
        return tables_[_index].FreeChestAdOpenRate_ ;
    }

    public override int GetAdChestTimeCut(int _index) {
        return tables_[_index].AdChestTimeCut_ ;
    }

    public override int GetTutoReward_Gold(int _index) {
        return tables_[_index].TutoReward_Gold_ ;
    }

    public override int GetTutoReward_Jewel(int _index) {
        return tables_[_index].TutoReward_Jewel_ ;
    }

    public override int GetTutoReward_Char_1(int _index) {
        return tables_[_index].TutoReward_Char_1_ ;
    }

    public override int GetTutoReward_Char_2(int _index) {
        return tables_[_index].TutoReward_Char_2_ ;
    }

    public override int GetMultiMatch_Level(int _index) {
        return tables_[_index].MultiMatch_Level_ ;
    }

    public override int GetBeginner_Level(int _index) {
        return tables_[_index].Beginner_Level_ ;
    }

    public override bool GetisTimeZoneUse(int _index) {
        return tables_[_index].isTimeZoneUse_ ;
    }

    public override int GetBot_LowerTier_Trophy(int _index) {
        return tables_[_index].Bot_LowerTier_Trophy_ ;
    }

    public override int GetBot_UpperTier_Trophy(int _index) {
        return tables_[_index].Bot_UpperTier_Trophy_ ;
    }
}
