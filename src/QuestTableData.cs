using UnityEngine;
using UnityEngine.UI;

#if FIREBASE
using Firebase;
using Firebase.Analytics;
using Firebase.Messaging;
#endif  // #if FIREBASE

/// <summary>
///マスター1行分のデータを提供するクラス
/// </summary>
public class QuestTableData
{
    /// <summary>
    /// フィールド定義 QuestID
    /// </summary>
	public int QuestID_ = -1;
    /// <summary>
    /// フィールド定義 Active
    /// </summary>
	public bool Active_ = false;
    /// <summary>
    /// フィールド定義 QuestStep
    /// </summary>
	public int QuestStep_ = -1;
    /// <summary>
    /// フィールド定義 Category
    /// </summary>
	public int Category_ = -1;
    /// <summary>
    /// フィールド定義 QuestType
    /// </summary>
	public int QuestType_ = -1;
    /// <summary>
    /// フィールド定義 QuestTitle
    /// </summary>
	public int QuestTitle_ = -1;
    /// <summary>
    /// フィールド定義 QuestDescription
    /// </summary>
	public int QuestDescription_ = -1;
    /// <summary>
    /// フィールド定義 QuestCount
    /// </summary>
	public int QuestCount_ = -1;
    /// <summary>
    /// フィールド定義 QuestRewardID
    /// </summary>
	public int QuestRewardID_ = -1;
    /// <summary>
    /// フィールド定義 QuestIcon
    /// </summary>
	public string QuestIcon_ = string.Empty;
    /// <summary>
    /// フィールド定義 NextQuestID
    /// </summary>
	public int NextQuestID_ = -1;


    /// <summary>
    /// コピーメソッド
    /// </summary>
    /// <returns> クラスのコピー インスタンス </returns>
    public QuestTableData get_clone()
    {
        QuestTableData buf = new QuestTableData();
        buf.QuestID_ = this.QuestID_;
		buf.Active_ = this.Active_;
		buf.QuestStep_ = this.QuestStep_;
		buf.Category_ = this.Category_;
		buf.QuestType_ = this.QuestType_;
		buf.QuestTitle_ = this.QuestTitle_;
		buf.QuestDescription_ = this.QuestDescription_;
		buf.QuestCount_ = this.QuestCount_;
		buf.QuestRewardID_ = this.QuestRewardID_;
		buf.QuestIcon_ = this.QuestIcon_;
		buf.NextQuestID_ = this.NextQuestID_;

        return buf;
    }

}
