/*
 * Loops one time range of a PlayableDirector: PlayClipWithLoop jumps to a clip's startTime and
 * starts playing, and Update sends time back to startTime once it reaches endTime. The ranges come
 * from clipData, and a slider sets the speed that Update reapplies each frame. Other scripts can
 * swap playableDirector and clipData, but StopClip has to run first.
 */
using UnityEngine.Playables;
using UnityEngine;
using UnityEngine.UI;

public class DynamicTimelineClipLooper : MonoBehaviour
{
    public PlayableDirector playableDirector; // 参照するPlayableDirector
    public TimelineClipData clipData;         // ScriptableObjectへの参照
    public Slider speedSlider;      // 再生速度スライダーのUI要素

    private float playbackSpeed = 1f;  // 初期アニメーション再生速度
    /// <summary>
    /// Stays -1 until PlayClipWithLoop succeeds; Update only indexes with it after isLooping is set
    /// in the same call.
    /// </summary>
    private int currentClipIndex = -1; // 現在ループ中のクリップインデックス
    private bool isLooping = false;

    void Start()
    {
        if (speedSlider != null)
        {
            speedSlider.onValueChanged.AddListener(OnSpeedSliderChanged);
            // Set after the listener is added, so the slider starts at 1 and playbackSpeed stays
            // in step with it.
            speedSlider.value = playbackSpeed;
        }
    }

    void Update()
    {
        // 現在のクリップの終了時間に達したらリピート処理
        if (isLooping && playableDirector.state == PlayState.Playing)
        {
            if (playableDirector != null)
            {
                // PlayableGraphを取得してRoot Playableに対して速度を設定
                playableDirector.playableGraph.GetRootPlayable(0).SetSpeed(playbackSpeed);
            }

            // With startTime 2.0 and endTime 4.5, the frame where time reaches 4.5 or more sends
            // it back to 2.0, so playback can pass the end by up to one frame.
            if (playableDirector.time >= clipData.clipInfos[currentClipIndex].endTime)
            {
                playableDirector.time = clipData.clipInfos[currentClipIndex].startTime;
                playableDirector.Play();
            }
        }
    }

    // 指定したクリップをリピート再生する
    public void PlayClipWithLoop(int clipIndex)
    {
        if (clipIndex < 0 || clipIndex >= clipData.clipInfos.Length)
        {
            Debug.LogError("Invalid clip index");
            return;
        }

        TimelineClipInfo clipInfo = clipData.clipInfos[clipIndex];

        // Stop, then set the time, then Play, so playback restarts exactly at startTime; the
        // looping state is set only after the director is running.
        playableDirector.Stop();
        playableDirector.time = clipInfo.startTime;
        playableDirector.Play();
        currentClipIndex = clipIndex;
        isLooping = true;
    }

    public void StopClip()
    {
        // Clearing the flag first ends Update's end-time checks before the director stops.
        isLooping = false;
        playableDirector.Stop();
    }

    private void OnSpeedSliderChanged(float value)
    {
        playbackSpeed = value;
    }
}
