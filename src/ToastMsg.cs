using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 잠깐 보였다가 사라지는 알림 메시지
/// </summary>
public class ToastMsg : MonoBehaviour
{
    const float SHOW_TIME = 2.0f;

    [SerializeField] Text lb_msg_ = null;

    public void set_data(string _msg)
    {
        lb_msg_.text = _msg;
        gameObject.SetActive(true);
        // The object destroys itself after SHOW_TIME, so each toast shows only once.
        Destroy(gameObject, SHOW_TIME);
    }
}
