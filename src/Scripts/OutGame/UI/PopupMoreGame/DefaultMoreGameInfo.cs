/*
 * Shows one other game's entry: init_data sets its title, date and image and stores a URL, which
 * on_btn_select opens after playing the button sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefaultMoreGameInfo : MonoBehaviour
{
    [SerializeField]
    private Image img_more_game_;

    [SerializeField]
    private Text txt_date_;

    [SerializeField]
    private Text txt_title_;

    private string open_url_ = string.Empty;


    public void init_data(string _title, string _date, string _open_url, Sprite _image)
    {
        open_url_ = _open_url;
        txt_title_.text = _title;
        txt_date_.text = _date;
        img_more_game_.sprite = _image;
    }

    public void on_btn_select()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        Application.OpenURL(open_url_);
    }
}
