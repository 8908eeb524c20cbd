/*
 * Stretches the RawImage across its parent: anchors span the full 0..1 range and both offsets are
 * zero. This runs once at start and again whenever the rect's size differs from the screen's pixel
 * size.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class FullscreenRawImage : MonoBehaviour
{
    private RawImage rawImage;
    private RectTransform rectTransform;

    void Start()
    {
        rawImage = GetComponent<RawImage>();
        rectTransform = rawImage.GetComponent<RectTransform>();

        SetFullscreen();
    }

    void Update()
    {
        // 画面のリサイズに対応
        if (!Mathf.Approximately(Screen.width, rectTransform.rect.width) ||
            !Mathf.Approximately(Screen.height, rectTransform.rect.height))
        {
            // The rect is compared with screen pixels, so under a scaled canvas the sizes may
            // never match, and this then reapplies the same anchors and offsets every frame.
            SetFullscreen();
        }
    }

    void SetFullscreen()
    {
        // スクリーンサイズに合わせて RawImage のサイズを設定
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
    }
}
