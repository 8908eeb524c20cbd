/*
 * Plays Legacy Animation clips from buttons: each button at position i plays clips[i]. Start wires
 * the buttons and registers every clip under its own name, and PlayAction later plays by that
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

public class MotionController : MonoBehaviour
{
    public Animation animationComponent;       // Animation コンポーネントへの参照
    public AnimationClip[] animationClips;     // アニメーションクリップの配列
    public Button[] actionButtons;             // アクションボタンの配列
    private int currentActionIndex = -1;       // 現在のアクションインデックス

    void Start()
    {
        // アクションボタンにリスナーを設定
        for (int i = 0; i < actionButtons.Length; i++)
        {
            int actionIndex = i;  // ローカル変数としてインデックスをキャプチャ
            actionButtons[i].onClick.AddListener(() => OnActionButtonClicked(actionIndex));
        }

        // アニメーションクリップを Legacy Animation に登録
        foreach (var clip in animationClips)
        {
            animationComponent.AddClip(clip, clip.name);
        }
    }

    // アクションボタンがクリックされたときに呼ばれるメソッド
    private void OnActionButtonClicked(int actionIndex)
    {
        // A repeat click on the same button does nothing; the index is recorded even when no clip
        // exists at that position.
        if (currentActionIndex != actionIndex)
        {
            currentActionIndex = actionIndex;
            PlayAction(actionIndex);
        }
    }

    // 指定したアクションを再生
    private void PlayAction(int actionIndex)
    {
        if (actionIndex >= 0 && actionIndex < animationClips.Length)
        {
            animationComponent.Play(animationClips[actionIndex].name);
        }
    }
}
