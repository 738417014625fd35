/*
 * Tutorial screen: it plays a video clip, marks the tutorial as seen in PlayerPrefs, and updates a
 * progress slider every frame. The close button's action, sprite and label depend on the static
 * from value set before opening. HideScreen rewinds the video and clears the listener added on
 * show.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using TMPro;

public class TutorialScreen : UIScreen
{
    public VideoPlayer TutorialVideo;
    public VideoClip TutorialVideoClip;

    public Slider TutorialDuration;

    public Button CloseButton;

    public TextMeshProUGUI CloseButtonText;

    public Sprite closeSprite;

    public Sprite gameSprite;

    /// <summary>
    /// Set before opening; HOW_TO_PLAY_PRESSED makes Close return to the menu, and any other value
    /// makes it start the game.
    /// </summary>
    public static int from;

    public static class FROM_WHERE
    {
        public const int HOW_TO_PLAY_PRESSED = 0;
        public const int PLAY_PRESSED = 1;
    }

    public static bool TutorialShowed
    {
        get
        {
            // Stored as 1 or 0; a missing key reads as 0, which means false.
            return PlayerPrefs.GetInt("TutorialShowed", 0) > 0;
        }
        private set
        {
            PlayerPrefs.SetInt("TutorialShowed", value ? 1 : 0);
        }
    }

    void Awake()
    {
        TutorialVideo.clip = TutorialVideoClip;
    }

    public override void ShowScreen()
    {
        base.ShowScreen();

        if (!TutorialShowed)
        {
            TutorialShowed = true;
        }

        // HOW_TO_PLAY_PRESSED means the tutorial was opened from the menu; any other value means it
        // leads into the game.
        if (from == FROM_WHERE.HOW_TO_PLAY_PRESSED)
        {
            // ShowScreen adds a new listener on every show, so HideScreen must remove them all or
            // a single click would run several actions.
            CloseButton.onClick.AddListener(() => { UIScreenController.Instance.OpenMenu(); });
            CloseButton.image.sprite = closeSprite;
            CloseButtonText.text = "Close";
        }
        else
        {
            CloseButton.onClick.AddListener(() => { GameManager.Instance.StartGame(-1); });
            CloseButton.image.sprite = gameSprite;
            CloseButtonText.text = "Start Game";
        }

        StartCoroutine(VideoRoutine());
    }

    public override void HideScreen()
    {
        TutorialVideo.frame = 0;
        CloseButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Sets the slider each frame to frame divided by frameCount as a float: frame 150 of 300 gives
    /// 0.5. The loop runs until the coroutine is stopped, which Unity does when the GameObject is
    /// deactivated.
    /// </summary>
    System.Collections.IEnumerator VideoRoutine()
    {
        while (true)
        {
            yield return null;
            TutorialDuration.value = TutorialVideo.frame / (float)TutorialVideo.frameCount;
        }
    }
}
