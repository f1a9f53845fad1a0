/*
 * Sizes two UI covers at Awake so they fill the screen strips below and above Screen.safeArea,
 * converting each pixel gap into a height on a 1280-unit scale.
 */
using UnityEngine;

public class VerticalOutCover : MonoBehaviour
{
    [SerializeField] RectTransform  top_cover_;
    [SerializeField] RectTransform  buttom_cover_;

    void Awake()
    {
        float screenHeight = Screen.height; //현재 화면 세로
        Rect  SafeArea     = Screen.safeArea;

        float upOutCoverSize    = 0;
        float downOutCoverSize  = 0;

        // Example: a screen 2400 high with a safe area at y 100 and height 2200 gives
        // 100/2400*1280 ≈ 53.3 at both ends.
        if (0 < SafeArea.y)                                     downOutCoverSize=   (SafeArea.y / screenHeight) * 1280;
        if (0 > ((SafeArea.y + SafeArea.height) - screenHeight))upOutCoverSize =    ((screenHeight - (SafeArea.y + SafeArea.height)) / screenHeight) * 1280;
        
        if (0 < downOutCoverSize || 0 < upOutCoverSize)
        {
            top_cover_.anchoredPosition = new Vector2(0, -upOutCoverSize);
            // sizeDelta is a struct property, so it is copied, edited and reassigned.
            Vector2 tempUp_vec2Sizedelta = top_cover_.sizeDelta;
            tempUp_vec2Sizedelta.y = upOutCoverSize;
            top_cover_.sizeDelta = tempUp_vec2Sizedelta;

            buttom_cover_.anchoredPosition = new Vector2(0, downOutCoverSize);
            Vector2 temDown_vec2Sizedelta = buttom_cover_.sizeDelta;
            temDown_vec2Sizedelta.y = downOutCoverSize;
            buttom_cover_.sizeDelta = temDown_vec2Sizedelta;
        }
    }
}
