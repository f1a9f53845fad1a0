/*
 * Review prompt. Yes and no both store Review = 1, which stops check_game_play_review from showing
 * it again, while later only hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupReview : MonoBehaviour
{
    void close()
    {
        gameObject.SetActive(false);
    }

    public void on_btn_no_click()
    {
        PlayerPrefs.SetInt("Review", 1);
        close();
    }

    public void on_btn_yes_click()
    {
        PlayerPrefs.SetInt("Review", 1);
        string msg = string.Format("market://details?id={0}", "com.example.arenagame");
        Application.OpenURL(msg);
        close();
    }

    public void on_btn_later_click()
    {
        close();
    }
}
