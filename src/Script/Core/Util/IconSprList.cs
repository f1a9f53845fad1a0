using UnityEngine;

/// <summary>
/// UI 아이콘 스프라이트와 등급 색상 목록 (씬 전환에도 유지)
/// </summary>
public class IconSprList : MonoBehaviour
{
    const string ICON_PATH = "ui/icon/{0}";

    public static IconSprList inst_ = null;

    /// <summary>
    /// 이름으로 찾는 아이콘
    /// </summary>
    public ResourceDic<Sprite> icon_ = new ResourceDic<Sprite>(ICON_PATH);

    // 등급별 (일반, 레어, 에픽, 전설)
    public Color[] grade_color_ = { new Color(0.6f, 0.6f, 0.6f), new Color(0.2f, 0.5f, 1f), new Color(0.6f, 0.2f, 0.9f), new Color(1f, 0.6f, 0f) };
    public Color[] grade_mask_color_ = { new Color(0.6f, 0.6f, 0.6f, 0.5f), new Color(0.2f, 0.5f, 1f, 0.5f), new Color(0.6f, 0.2f, 0.9f, 0.5f), new Color(1f, 0.6f, 0f, 0.5f) };
    public Color[] grade_question_mark_ = { Color.white, new Color(0.2f, 0.5f, 1f), new Color(0.6f, 0.2f, 0.9f), new Color(1f, 0.6f, 0f) };
    public Color buy_cost_enable_color_ = Color.white;
    public Color buy_cost_disable_color_ = Color.red;

    void Awake()
    {
        if (null != inst_ && this != inst_)
        {
            Destroy(gameObject);
            return;
        }
        inst_ = this;
        DontDestroyOnLoad(gameObject);
    }
}
