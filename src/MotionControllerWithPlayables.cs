/*
 * Plays one AnimationClip at a time on targetAnimator through a PlayableGraph it owns. Buttons
 * choose the clip by their position, and a slider sets the speed. Each new action stops the graph,
 * destroys the previous clip playable, connects a new one to the output, applies the slider's
 * speed and plays. The slider also changes the speed of the clip that is playing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using UnityEngine.Animations;

public class MotionControllerWithPlayables : MonoBehaviour
{
    public AnimationClip[] animationClips;
    public Button[] actionButtons;
    private int currentActionIndex = -1;
    private PlayableGraph playableGraph;
    private AnimationPlayableOutput animationOutput;

    // ターゲットが持っているAnimatorコンポーネント
    public Animator targetAnimator;

    /// <summary>
    /// Default value is invalid until the first PlayAction, which is why both users check IsValid.
    /// </summary>
    private AnimationClipPlayable clipPlayable;

    public Slider speedSlider;

    void Start()
    {
        // Each component owns one graph, created here and destroyed in OnDestroy: Start runs only
        // once, so the graph lasts while the component is disabled and enabled again.
        playableGraph = PlayableGraph.Create("AnimationGraph");
        animationOutput = AnimationPlayableOutput.Create(playableGraph, "Animation", targetAnimator);

        for (int i = 0; i < actionButtons.Length; i++)
        {
            int actionIndex = i;
            actionButtons[i].onClick.AddListener(() => OnActionButtonClicked(actionIndex));
        }

        // speedSlider is used without a null check here and in PlayAction, so it must be assigned.
        speedSlider.onValueChanged.AddListener(OnSpeedChanged);
    }

    private void OnDestroy()
    {
        playableGraph.Destroy();
    }

    private void OnActionButtonClicked(int actionIndex)
    {
        if (currentActionIndex != actionIndex)
        {
            currentActionIndex = actionIndex;
            PlayAction(actionIndex);
        }
    }

    private void PlayAction(int actionIndex)
    {
        if (actionIndex >= 0 && actionIndex < animationClips.Length)
        {
            playableGraph.Stop();
            // The old clip playable is removed before a new one is made, so the graph holds only
            // the current clip.
            if (clipPlayable.IsValid()) { playableGraph.DestroyPlayable(clipPlayable); }
            clipPlayable = AnimationClipPlayable.Create(playableGraph, animationClips[actionIndex]);
            animationOutput.SetSourcePlayable(clipPlayable);
            // Read from the slider, so a new clip keeps the speed chosen while an earlier one
            // played.
            clipPlayable.SetSpeed(speedSlider.value); // 新しいアニメーションに現在の速度を適用
            playableGraph.Play();
        }
    }

    void OnSpeedChanged(float newSpeed)
    {
        // Before any action, slider moves are ignored here but still apply through PlayAction.
        if (clipPlayable.IsValid())
        {
            clipPlayable.SetSpeed(newSpeed); // スライダーの値に基づいて速度を設定
        }
    }
}
