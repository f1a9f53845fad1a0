/*
 * Loads the shop table from a Resources JSON text asset into JsonData_, a list of row
 * dictionaries. Each getter call returns one column of one row, and a JSON null value maps to a
 * fallback (-1, -1f, false or an empty string). LoadAndCache has to run before the getters, which
 * all index JsonData_ directly. The save_to_binary pair writes the raw JSON text to
 * ShopTable.bytes under the persistent data path, and ShopTableLoader reads that file before
 * falling back to the resource.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MiniJSON;
using UnityEngine;

public class JSONShopTableJsonLoader
{
    /// <summary>
    /// Holds one Dictionary&lt;string, object&gt; per JSON row, in file order; a getter's index is
    /// a position in this list, not a product ID.
    /// </summary>
    public System.Collections.Generic.List<object> JsonData_;

    public JSONShopTableJsonLoader()
    {
    }

    string LoadJsonText()
    {
        TextAsset json = Resources.Load("JsonRes/JSONShopTable") as TextAsset;
        return json.text;
    }

    public virtual void LoadAndCache()
    {
        // A root that is not a JSON array leaves JsonData_ null, and every getter then throws
        // NullReferenceException.
        JsonData_ = MiniJSON.Json.Deserialize(LoadJsonText()) as System.Collections.Generic.List<object>;
    }

    public virtual int GetProductID(int _Index)
    {
        object item = null;
        // An index outside the list throws ArgumentOutOfRangeException, and a row without the key
        // throws KeyNotFoundException; neither case reaches the -1 fallback.
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["ProductID"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual string GetShopProductID(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["ShopProductID"];
        if (item == null)
        {
            return string.Empty;
        }
        return (string)System.Convert.ChangeType(item, typeof(string));
    }

    public virtual int GetStoreType(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["StoreType"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual bool GetIsActive(int _Index)
    {
        object item = null;
        // ChangeType accepts a JSON true or false directly and turns a number into true when it is
        // non-zero, so 0 gives false and 1 gives true; a string other than True or False throws
        // FormatException.
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["IsActive"];
        if (item == null)
        {
            return false;
        }
        return (bool)System.Convert.ChangeType(item, typeof(bool));
    }

    public virtual int GetCategory(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["Category"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual int GetCategoryOrder(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["CategoryOrder"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual int GetProductName(int _Index)
    {
        object item = null;
        // ProductName is read as an int, so a JSON string here must hold digits: "120" gives 120,
        // while other text throws FormatException.
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["ProductName"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual int GetItemType(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["ItemType"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual int GetItemID(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["ItemID"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual int GetItemCount(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["ItemCount"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual int GetMoneyType(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["MoneyType"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual float GetPrice(int _Index)
    {
        object item = null;
        // MiniJSON hands fractional numbers over as double, and converting to float keeps the
        // nearest single-precision value, so 1.1 becomes about 1.10000002.
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["Price"];
        if (item == null)
        {
            // A null price comes back as -1f, so a caller cannot tell it apart from a real price
            // of -1.
            return -1f;
        }
        return (float)System.Convert.ChangeType(item, typeof(float));
    }

    public virtual int GetEventType(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["EventType"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual string GetLabelImage(int _Index)
    {
        object item = null;
        // A JSON number here is converted to its decimal text, so 5 gives "5" rather than being
        // rejected.
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["LabelImage"];
        if (item == null)
        {
            return string.Empty;
        }
        return (string)System.Convert.ChangeType(item, typeof(string));
    }

    public virtual int GetDiscountRate(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["DiscountRate"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual int GetBonusCount(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["BonusCount"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual string GetProductImage(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["ProductImage"];
        if (item == null)
        {
            return string.Empty;
        }
        return (string)System.Convert.ChangeType(item, typeof(string));
    }

    public void save_to_binary(string _data_string)
    {
        string bin_path = string.Empty;
        bin_path = string.Format("{0}/ShopTable.bytes", Application.persistentDataPath);
        BinaryFormatter binary_formatter_ = new BinaryFormatter();
        using FileStream binary_stream = File.Create(bin_path);
        binary_formatter_.Serialize(binary_stream, _data_string);
        binary_stream.Close();
    }

    public void save_to_binary()
    {
        // An asset with empty text is logged and no file is written, which leaves any earlier
        // ShopTable.bytes in place.
        string data = LoadJsonText();
        if (string.IsNullOrEmpty(data))
        {
            Debug.LogError("ShopTable Save To Binary Failed!");
            return;
        }
        save_to_binary(data);
    }
}
