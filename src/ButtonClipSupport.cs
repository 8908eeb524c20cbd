/*
 * Holds one clip description and, on click, asks the assigned looper to loop that clip; nothing
 * happens unless both clipInfo and clipLooper are set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClipSupport : MonoBehaviour
{
    public TimelineClipInfo clipInfo;
    public DynamicTimelineClipLooper clipLooper;

    public void SetClipInfo(TimelineClipInfo info)
    {
        clipInfo = info;
    }

    // This method will be called when the button is clicked
    public void OnClick()
    {
        Debug.Log("OnClick");
        if (clipInfo != null)
        {
            Debug.Log("OnClick2");
            if (clipLooper != null)
            {
                Debug.Log("OnClick3");
                // Passes the stored clipIndex, which the looper treats as a position in its
                // current clipInfos array, so the two must agree.
                clipLooper.PlayClipWithLoop(clipInfo.clipIndex);
            }
        }
    }
}
