/*
 * Switches between parallel sets of director, view object and clip data that share one index. It
 * hands the chosen director and data to the shared looper, leaves only that set's director and
 * view active, and starts looping clip 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using System.Linq;

public class TimelineManager : MonoBehaviour
{
    public List<PlayableDirector> directors;
    public List<GameObject> views;
    public List<TimelineClipData> clips;

    /// <summary>
    /// Starts at 0, so Start passes force to set up index 0.
    /// </summary>
    private int currentIndex = 0;

    public DynamicTimelineClipLooper clipLooper;

    // Start is called before the first frame update
    void Start()
    {
        SetIndex(0, true);
    }

    public void SetIndex0() { SetIndex(0); }
    public void SetIndex1() { SetIndex(1); }
    public void SetIndex2() { SetIndex(2); }
    public void SetIndex3() { SetIndex(3); }
    public void SetIndex4() { SetIndex(4); }
    public void SetIndex5() { SetIndex(5); }

    public void SetCategory(int index)
    {
        SetIndex(index);
    }

    private void SetIndex( int index, bool force = false)
    {
        // Only directors is bounds-checked; clips must be as long, and the loop below needs
        // directors to have at least as many entries as views.
        if (index < 0 || directors.Count <= index)
        {
            Debug.LogError($"invalid index: {index}");
            return;
        }
        if (currentIndex == index && !force)
        {
            Debug.Log($"current index: {index}");
            return;
        }
        // Stops looping on the old director before the looper is pointed at the new one.
        clipLooper.StopClip();

        currentIndex = index;
        clipLooper.playableDirector = directors[currentIndex];
        clipLooper.clipData = clips[currentIndex];

        for ( int i = 0; i < views.Count; ++i )
        {
            directors[i].gameObject.SetActive(i == currentIndex);
            views[i].SetActive(i == currentIndex);
        }

        // Every switch restarts at the first clip of the new set.
        clipLooper.PlayClipWithLoop(0);

    }
}
