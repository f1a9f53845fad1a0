using UnityEngine;

/// <summary>
/// 월드에 떠 있는 글자 (체력, 데미지 숫자)
/// </summary>
public class Custom_TextMesh : MonoBehaviour
{
    [SerializeField] string text_ = string.Empty;

    public string text
    {
        get { return text_; }
        set { text_ = value; }
    }
}
