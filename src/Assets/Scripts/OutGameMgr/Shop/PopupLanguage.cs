/*
 * Shows a popup listing the game's languages, with the saved choice marked, and changes the game
 * language after the player confirms. open_ui reads the saved "Language" value from PlayerPrefs
 * and passes it to SelectCheckMark, which restyles every row before the popup is shown.
 * on_language_item_select compares its argument with that same saved value, then saves the new
 * one, sets JsonTableMgr.s_language_ and restarts the app. That argument is therefore a numeric
 * SystemLanguage value, not a row index. CheckBackKey lets the back key close the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupLanguage : CtrUiPan {

	const int ASK_STR_ID = 10000028;//다국어를 선택하면 게임이 재시작됩니다. 재시작하시겠습니까?

	[System.Serializable]
	public class LangugateItem {
		public Image bg_bar_;
		public Image check_bg_;
		public GameObject selected_txt_;
		public GameObject unselected_txt_;
		public GameObject touch_;
		public Toggle tgl_check_;
	}

	/// <summary>
	/// Colors for the check background, indexed 0 for unselected and 1 for selected, so the list
	/// needs at least two entries.
	/// </summary>
	[SerializeField] List<Color> check_bg_color_;
	/// <summary>
	/// Background bar sprites, using the same 0 for unselected and 1 for selected indexing as
	/// check_bg_color_.
	/// </summary>
	[SerializeField] List<Sprite> select_bar_spr_;
	/// <summary>
	/// Rows in a fixed order that SelectCheckMark relies on: Korean, English, Simplified Chinese,
	/// Traditional Chinese, Japanese, Russian.
	/// </summary>
	[SerializeField] List<LangugateItem> lang_items_;

	////////////////////////////////////////////////////////////////////////
	///////////////////////// Own Functions ////////////////////////////////
	////////////////////////////////////////////////////////////////////////
	public void open_ui(bool _open)	{
		if (_open)	{
			// -1 means no language has been saved; it matches no case in SelectCheckMark, so every
			// row is shown unselected.
			int cur_lang = PlayerPrefs.GetInt("Language", -1);
			SelectCheckMark(cur_lang);
		}
		this.gameObject.SetActive(_open);
	}

	public void on_btn_close() {
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		open_ui(false);
	}

	public void on_language_item_select(int _item_num)	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        int cur_lang = PlayerPrefs.GetInt("Language", -1);
		// Picking the language that is already active does nothing, so there is no prompt and no
		// restart.
		if (cur_lang == _item_num)	{
			return;
		}

		SystemMsg.show_msg(ASK_STR_ID, MsgTy.kYesNo, ()=> {
			PlayerPrefs.SetInt("Language", _item_num);
            JsonTableMgr.s_language_ = (SystemLanguage)_item_num;
            AppUtil.RestartApplication();
        });
    }

	void SelectCheckMark(int _langInt) {
		// The saved int is cast back to SystemLanguage; for example, the saved value of
		// SystemLanguage.Japanese selects only row 4.
		SystemLanguage cur_lang = (SystemLanguage)_langInt;
		bool is_selected = false;
		for (int i = 0; lang_items_.Count > i; ++i)
		{
			LangugateItem item_cont = lang_items_[i];

			//푸쉬형으로 언어종류 들어오기때문에 순서대로넣는다.
			switch (i)
			{
				case 0:
					is_selected = cur_lang == SystemLanguage.Korean ? true : false;
					break;
				case 1:
                    is_selected = cur_lang == SystemLanguage.English ? true : false;
					break;
				case 2:
					// Row 2 counts both the generic Chinese value and ChineseSimplified as
					// selected.
					if (cur_lang == SystemLanguage.ChineseSimplified ||
                        cur_lang == SystemLanguage.Chinese)
					{
						is_selected = true;
					} else
					{
						is_selected = false;
					}
					break;
				case 3:
                    is_selected = cur_lang == SystemLanguage.ChineseTraditional ? true : false;
					break;
				case 4:
                    is_selected = cur_lang == SystemLanguage.Japanese ? true : false;
					break;
				case 5:
                    is_selected = cur_lang == SystemLanguage.Russian ? true : false;
					break;
			}

			// Every visual part is set from the single is_selected flag, so each row ends up fully
			// selected or fully unselected.
			item_cont.bg_bar_.sprite = select_bar_spr_[(is_selected == false) ? 0 : 1];
			item_cont.check_bg_.color = check_bg_color_[(is_selected == false) ? 0 : 1];
			item_cont.selected_txt_.SetActive(is_selected);
			item_cont.unselected_txt_.SetActive(is_selected == false);
			item_cont.touch_.SetActive(is_selected == false);
			item_cont.tgl_check_.isOn = is_selected;
		}
	}

	/// <summary>
	/// Returns true only when the back key closed this popup; false lets the caller pass the key to
	/// another handler.
	/// </summary>
	public override bool CheckBackKey()	{
		if (false == isStart)	{
			return false;
		}
		if (this.gameObject.activeSelf)		{
			AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
			open_ui(false);
			return true;
		}
		return false;
	}
}
