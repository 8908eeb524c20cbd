/*
 * Asset listing named time ranges on a timeline; the looper uses startTime and endTime against the
 * director's time in seconds.
 */
using UnityEngine;
using UnityEngine.Playables;

[CreateAssetMenu(fileName = "TimelineClipData", menuName = "Timeline/ClipData", order = 1)]
public class TimelineClipData : ScriptableObject
{
    public TimelineClipInfo[] clipInfos; // クリップ情報の配列
}

[System.Serializable]
public class TimelineClipInfo
{
    /// <summary>
    /// The button script passes this value as the clip's position in clipInfos.
    /// </summary>
    public int clipIndex;    // クリップインデックス
    public string clipName;  // クリップ名（アニメーション名）
    public float startTime;  // クリップの開始時間
    public float endTime;    // クリップの終了時間
}
