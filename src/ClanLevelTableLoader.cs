/*
 * Builds the clan level rows in tables_ from a cached copy under Application.persistentDataPath
 * when one exists, and otherwise from the JSON the base class loads into JsonData_. LoadAndCache
 * must run first, because Get, GetClone and every overridden getter index tables_, which stays
 * null until then.
 */
using UnityEngine ;
using System.Collections.Generic ;
using System.Runtime.Serialization.Formatters.Binary ;
using System.IO ;

public class ClanLevelTableLoader : JSONClanLevelTableJsonLoader {

    public List<ClanLevelTableData> tables_ ;
    public bool is_binary_load_ ;

    public ClanLevelTableLoader () {

    }

    /// <summary>
    /// Null here means there is no cached file, and LoadAndCache then takes the JSON path.
    /// Otherwise the whole file is read into memory, and BinaryReader.ReadString takes one
    /// length-prefixed string from its start for LoadAndCache to parse as JSON text.
    /// </summary>
    private object LoadBinaryData () {
        object obj = null ;
        string file_path = string.Empty ;
        file_path = string.Format ("{0}/ClanLevelTable.bytes", Application.persistentDataPath) ;
        if (!string.IsNullOrEmpty (file_path) && File.Exists (file_path)) {
            using FileStream fs = File.OpenRead (file_path) ;
            byte[] bytes = new byte[(int)fs.Length] ;
            fs.Read (bytes, 0, (int)fs.Length) ;
            MemoryStream ms = new MemoryStream (bytes) ;
            obj = new BinaryReader (ms).ReadString () ;
            fs.Close () ;
        }
        return obj ;
    }

    public override void LoadAndCache () {
        object binary_data = LoadBinaryData () ;
        if (binary_data == null) {
            Debug.LogError ("ClanLevelTable.bytes Load Failed! - Auto Try Json Load!") ;
            base.LoadAndCache () ;
        }
        {  // rows from the cached binary, else from the Json resource
            // With no cached file the base load has already filled JsonData_, so that list is
            // used. Cached text that is not a JSON array yields null from the as-cast.
            List<object> binary_data_list = binary_data == null ? JsonData_ : MiniJSON.Json.Deserialize (binary_data.ToString ()) as List<object> ;
            if (binary_data_list == null) {
                Debug.LogError ("ClanLevelTable.bytes Load Failed! - Auto Try Json Load!") ;
                base.LoadAndCache () ;
                binary_data_list = JsonData_ ;
            }
            // This is a reference comparison, so it is true only when the rows came from the
            // cached file and false whenever the list is JsonData_.
            is_binary_load_ = binary_data_list != JsonData_ ;
            tables_ = new List<ClanLevelTableData> () ;

            foreach (object data in binary_data_list) {
                Dictionary<string, object> data_dic = data as Dictionary<string, object> ;
                ClanLevelTableData table = new ClanLevelTableData () ;
                table.ClanLevel_ = (int)System.Convert.ChangeType (data_dic["ClanLevel"], typeof (int)) ;
                table.MaxMember_ = (int)System.Convert.ChangeType (data_dic["MaxMember"], typeof (int)) ;
                table.DonationCondition_ = (int)System.Convert.ChangeType (data_dic["DonationCondition"], typeof (int)) ;
                table.ClanChestOpen_ = (int)System.Convert.ChangeType (data_dic["ClanChestOpen"], typeof (int)) ;
                table.ClanChestID_ = (int)System.Convert.ChangeType (data_dic["ClanChestID"], typeof (int)) ;
                tables_.Add (table) ;
            }
        }
    }

    /// <summary>
    /// Hands back the cached row object itself, so a caller's edits show up in later reads;
    /// GetClone gives an independent copy.
    /// </summary>
    public ClanLevelTableData Get(int _index) {
        return tables_[_index] ;
    }

    public ClanLevelTableData GetClone(int _index) {
        return tables_[_index].get_clone () ;
    }

    public override int GetClanLevel(int _index) {
        return tables_[_index].ClanLevel_ ;
    }

    public override int GetMaxMember(int _index) {
        return tables_[_index].MaxMember_ ;
    }

    public override int GetDonationCondition(int _index) {
        return tables_[_index].DonationCondition_ ;
    }

    public override int GetClanChestOpen(int _index) {
        return tables_[_index].ClanChestOpen_ ;
    }

    public override int GetClanChestID(int _index) {
        return tables_[_index].ClanChestID_ ;
    }
}
