/*
 * Supplies ShopTableData, a typed shop row with one field per JSON column, and ShopTableLoader,
 * which turns the shop table into a list of those rows once and overrides every inherited getter
 * to read that list. LoadAndCache tries ShopTable.bytes in the persistent data path before the
 * Resources JSON, parsing the deserialized object's text as a JSON array. Either source ends up in
 * the same conversion loop. Callers must run LoadAndCache before Get, GetClone or any getter, and
 * afterwards is_binary_load_ tells which source supplied the rows.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Defaults mirror the base getters' null fallbacks: -1 for numbers, -1f for Price, false for
/// IsActive and empty strings for text.
/// </summary>
public class ShopTableData
{
    public bool IsActive_ = false;
    public int ProductID_ = -1;
    public string ShopProductID_ = string.Empty;
    public int StoreType_ = -1;
    public int Category_ = -1;
    public int CategoryOrder_ = -1;
    public int ProductName_ = -1;
    public int ItemType_ = -1;
    public int ItemID_ = -1;
    public int ItemCount_ = -1;
    public int MoneyType_ = -1;
    public float Price_ = -1.00f;
    public int EventType_ = -1;
    public string LabelImage_ = string.Empty;
    public int DiscountRate_ = -1;
    public int BonusCount_ = -1;
    public string ProductImage_ = string.Empty;

    public ShopTableData()
    {
    }

    /// <summary>
    /// Copies all 17 fields, and since each is a value type or an immutable string, the clone is
    /// fully independent of the cached row. A field added to the class must also be copied here, or
    /// clones will keep its default.
    /// </summary>
    public ShopTableData get_clone()
    {
        ShopTableData TableData = new ShopTableData();
        TableData.ProductID_ = ProductID_;
        TableData.ShopProductID_ = ShopProductID_;
        TableData.StoreType_ = StoreType_;
        TableData.IsActive_ = IsActive_;
        TableData.Category_ = Category_;
        TableData.CategoryOrder_ = CategoryOrder_;
        TableData.ProductName_ = ProductName_;
        TableData.ItemType_ = ItemType_;
        TableData.ItemID_ = ItemID_;
        TableData.ItemCount_ = ItemCount_;
        TableData.MoneyType_ = MoneyType_;
        TableData.Price_ = Price_;
        TableData.EventType_ = EventType_;
        TableData.LabelImage_ = LabelImage_;
        TableData.DiscountRate_ = DiscountRate_;
        TableData.BonusCount_ = BonusCount_;
        TableData.ProductImage_ = ProductImage_;
        return TableData;
    }
}

public class ShopTableLoader : JSONShopTableJsonLoader
{
    public System.Collections.Generic.List<ShopTableData> tables_ = null;
    /// <summary>
    /// Set in LoadAndCache by reference comparison; it is false when the rows came from the
    /// resource, including after a failed binary parse.
    /// </summary>
    public bool is_binary_load_ = false;

    public ShopTableLoader()
        : base()
    {
    }

    /// <summary>
    /// A null result means no file exists at the path; an unreadable file makes Deserialize throw,
    /// and LoadAndCache does not catch that exception.
    /// </summary>
    object LoadBinaryData()
    {
        object result = null;
        string bin_path = string.Empty;
        bin_path = string.Format("{0}/ShopTable.bytes", Application.persistentDataPath);
        if (string.IsNullOrEmpty(bin_path) == false)
        {
            if (File.Exists(bin_path))
            {
                using FileStream binary_stream = File.OpenRead(bin_path);
                byte[] binary_data = new byte[binary_stream.Length];
                binary_stream.Read(binary_data, 0, (int)binary_stream.Length);
                MemoryStream memory_stream = new MemoryStream(binary_data);
                BinaryFormatter binary_formatter_ = new BinaryFormatter();
                binary_formatter_.Binder = new StringOnlyBinder();
                result = binary_formatter_.Deserialize(memory_stream);
                binary_stream.Close();
            }
        }
        return result;
    }

    public override void LoadAndCache()
    {
        // When the binary file is missing, base.LoadAndCache fills base.JsonData_ from the
        // resource before the block below chooses a source.
        var binary_data = LoadBinaryData();
        if (binary_data == null)
        {
            Debug.LogError("ShopTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();
        }
        // rows from the cached binary, else from the Json resource
        {
            // A file written by save_to_binary deserializes back to the JSON string, whose
            // ToString is itself, so it is parsed exactly as the resource text would be.
            var JsonData_ = binary_data == null ? base.JsonData_ : MiniJSON.Json.Deserialize(binary_data.ToString()) as System.Collections.Generic.List<object>;
            if (JsonData_ == null)
            {
                Debug.LogError("ShopTable.bytes Load Failed! - Auto Try Json Load!");
                base.LoadAndCache();
                JsonData_ = base.JsonData_;
            }
            // The binary list is a separate object from base.JsonData_, so inequality here means
            // the rows came from ShopTable.bytes.
            is_binary_load_ = JsonData_ != base.JsonData_;
            tables_ = new System.Collections.Generic.List<ShopTableData>();
            // Rows are appended in file order, so index i in tables_ is the i-th JSON element, and
            // that is the position every getter index refers to.
            foreach (var item in JsonData_)
            {
                var data = item as Dictionary<string, object>;
                ShopTableData TableData = new ShopTableData();
                TableData.ProductID_ = (int)System.Convert.ChangeType(data["ProductID"], typeof(int));
                TableData.ShopProductID_ = (string)System.Convert.ChangeType(data["ShopProductID"], typeof(string));
                TableData.StoreType_ = (int)System.Convert.ChangeType(data["StoreType"], typeof(int));
                // IsActive accepts true, false or a number, so 0 gives false and 1 gives true; a
                // JSON null throws InvalidCastException here rather than falling back to false.
                TableData.IsActive_ = (bool)System.Convert.ChangeType(data["IsActive"], typeof(bool));
                TableData.Category_ = (int)System.Convert.ChangeType(data["Category"], typeof(int));
                TableData.CategoryOrder_ = (int)System.Convert.ChangeType(data["CategoryOrder"], typeof(int));
                TableData.ProductName_ = (int)System.Convert.ChangeType(data["ProductName"], typeof(int));
                TableData.ItemType_ = (int)System.Convert.ChangeType(data["ItemType"], typeof(int));
                TableData.ItemID_ = (int)System.Convert.ChangeType(data["ItemID"], typeof(int));
                TableData.ItemCount_ = (int)System.Convert.ChangeType(data["ItemCount"], typeof(int));
                TableData.MoneyType_ = (int)System.Convert.ChangeType(data["MoneyType"], typeof(int));
                // A JSON null Price throws here, whereas the base GetPrice returns -1f for it.
                TableData.Price_ = (float)System.Convert.ChangeType(data["Price"], typeof(float));
                TableData.EventType_ = (int)System.Convert.ChangeType(data["EventType"], typeof(int));
                TableData.LabelImage_ = (string)System.Convert.ChangeType(data["LabelImage"], typeof(string));
                TableData.DiscountRate_ = (int)System.Convert.ChangeType(data["DiscountRate"], typeof(int));
                TableData.BonusCount_ = (int)System.Convert.ChangeType(data["BonusCount"], typeof(int));
                TableData.ProductImage_ = (string)System.Convert.ChangeType(data["ProductImage"], typeof(string));
                tables_.Add(TableData);
            }
        }
    }

    public ShopTableData Get(int _index)
    {
        // Hands out the cached row itself; use GetClone when the caller will modify the result.
        return tables_[ _index ];
    }

    public ShopTableData GetClone(int _index)
    {
        return tables_[ _index ].get_clone();
    }

    public override int GetProductID(int _index)
    {
        return tables_[ _index ].ProductID_;
    }

    public override string GetShopProductID(int _index)
    {
        return tables_[ _index ].ShopProductID_;
    }

    public override int GetStoreType(int _index)
    {
        return tables_[ _index ].StoreType_;
    }

    public override bool GetIsActive(int _index)
    {
        return tables_[ _index ].IsActive_;
    }

    public override int GetCategory(int _index)
    {
        return tables_[ _index ].Category_;
    }

    public override int GetCategoryOrder(int _index)
    {
        return tables_[ _index ].CategoryOrder_;
    }

    public override int GetProductName(int _index)
    {
        return tables_[ _index ].ProductName_;
    }

    public override int GetItemType(int _index)
    {
        return tables_[ _index ].ItemType_;
    }

    public override int GetItemID(int _index)
    {
        return tables_[ _index ].ItemID_;
    }

    public override int GetItemCount(int _index)
    {
        return tables_[ _index ].ItemCount_;
    }

    public override int GetMoneyType(int _index)
    {
        return tables_[ _index ].MoneyType_;
    }

    public override float GetPrice(int _index)
    {
        // Returns the float converted once at load time, so repeated calls give the same rounded
        // value.
        return tables_[ _index ].Price_;
    }

    public override int GetEventType(int _index)
    {
        return tables_[ _index ].EventType_;
    }

    public override string GetLabelImage(int _index)
    {
        return tables_[ _index ].LabelImage_;
    }

    public override int GetDiscountRate(int _index)
    {
        return tables_[ _index ].DiscountRate_;
    }

    public override int GetBonusCount(int _index)
    {
        return tables_[ _index ].BonusCount_;
    }

    public override string GetProductImage(int _index)
    {
        return tables_[ _index ].ProductImage_;
    }
}
