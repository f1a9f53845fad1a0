using UnityEngine;

/// <summary>
/// 월드에 떠 있는 글자 (체력, 데미지 숫자)
/// </summary>
public class Custom_TextMesh : MonoBehaviour
{
    const float SHOW_TIME = 0.8f;   // 떠 있다가 사라지는 시간 (풀로 돌아간다)

    [SerializeField] string text_ = string.Empty;
    [SerializeField] bool auto_hide_ = false;   // 풀에서 꺼내 쓰는 글자 (데미지, 회복 숫자)

    public string text
    {
        get { return text_; }
        set { text_ = value; }
    }

    void OnEnable()
    {
        // Each enable schedules hiding after 0.8 s, so pooled text only needs to be re-enabled to
        // show again.
        if (auto_hide_)
            Invoke("hide", SHOW_TIME);
    }

    void hide()
    {
        gameObject.SetActive(false);
    }
}
