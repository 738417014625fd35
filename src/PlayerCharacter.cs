/*
 * Player-controlled Character that turns input from a D-pad, swipes and a touch pad into movement
 * directions, never allowing a reversal. It also draws an outline that follows its tail. Each
 * frame while alive, it moves AI characters in view, applies boost from the boost button and sets
 * the camera size by tail length. Changes in area status drive the on-screen warning, and staying
 * in the danger status runs a countdown that ends in death. Disabling it unsubscribes its input
 * handlers and pauses all AI characters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCharacter : Character
{
    public Rewired.ComponentControls.TouchPad touchPad;

    private bool swipeEnabled;

    public LineRenderer tailHoverRenderer;
    public SpriteRenderer skinHover;
    public Animator skinHeadAnim;

    public Color tailHoverColor;

    public bool characterPauseActive = true;


    #region MonoBehavior methods


    /// <summary>
    /// Each handler added here is removed in OnDisable, so a disabled player no longer reacts to
    /// input.
    /// </summary>
    private void OnEnable()
    {
        JoystickDPad.OnDPadDirectionChanged += JoystickDPad_OnDPadDirectionChanged;
        SwipeManager.OnSwipeDetected += SwipeManager_OnSwipeDetected;


        touchPad.ValueChangedEvent += TouchPad_ValueChangedEvent;
        touchPad.PressDownEvent += TouchPad_PressDownEvent;
        touchPad.PressUpEvent += TouchPad_PressUpEvent;
    }

    private void OnDisable()
    {
        JoystickDPad.OnDPadDirectionChanged -= JoystickDPad_OnDPadDirectionChanged;
        SwipeManager.OnSwipeDetected -= SwipeManager_OnSwipeDetected;

        touchPad.ValueChangedEvent -= TouchPad_ValueChangedEvent;
        touchPad.PressDownEvent -= TouchPad_PressDownEvent;
        touchPad.PressUpEvent -= TouchPad_PressUpEvent;


        AllCharactersPause(true);
    }
    #endregion

    #region Character methods
    public override void Initialize(int index)
    {
        base.Initialize(index);

        // Sorting order 1 puts the outline and the head mask above renderers at order 0 in the
        // same sorting layer.
        tailHoverRenderer.sortingOrder = 1;
        skinHover.sortingOrder = 1;

        tailHoverRenderer.startColor
                            = tailHoverRenderer.endColor
                            = skinHover.color
                            = tailHoverColor;


    }

    public override void Born(string name, int skinIndex, Vector3 position, UnitDirection direction, int tailLength, int killCount)
    {
        base.Born(name, skinIndex, position, direction, tailLength, killCount);

        tailHoverRenderer.enabled = true;

        // The hover sprite uses the skin's head mask, tinted with tailHoverColor in Initialize.
        skinHover.sprite = skinObject.skinSprites.headMaskSprite;
        skinHover.enabled = true;

        skinHeadAnim.enabled = true;
    }

    #endregion

    #region AICharacter controller

    void AllCharactersPause(bool isPause)
    {
        // Clears the game manager's active enemy list, then passes the same pause flag to every AI
        // character.
        GameManager.Instance.ActiveEnemies.Clear();
        foreach (AICharacter character in GameManager.Instance.aiCharacters)
        {
            character.CharacterPause(isPause);
        }
    }

    #endregion

    #region Touchpad
    private void TouchPad_PressUpEvent()
    {
        swipeEnabled = false;
    }

    private void TouchPad_PressDownEvent()
    {
        swipeEnabled = true;
    }

    private void TouchPad_ValueChangedEvent(Vector2 value)
    {
        // swipeEnabled is set on press and cleared after the first non-zero value, so one press
        // gives at most one turn. Lifting the finger also cancels it.
        if(swipeEnabled && value != v2Zero)
        {
            ChooseDirection(GameManager.Instance.GetUnitDirectionFromVector2(value));
            swipeEnabled = false;
        }
    }

    #endregion

    #region Joystick

    private void JoystickDPad_OnDPadDirectionChanged(DPadDirection direction)
    {
        switch (direction)
        {
            case DPadDirection.Up:
                ChooseDirection(UnitDirection.Up);
                break;
            case DPadDirection.Right:
                ChooseDirection(UnitDirection.Right);
                break;
            case DPadDirection.Down:
                ChooseDirection(UnitDirection.Down);
                break;
            case DPadDirection.Left:
                ChooseDirection(UnitDirection.Left);
                break;
        }
    }

    #endregion

    #region Swipe

    private void SwipeManager_OnSwipeDetected(Swipe swipeDirection)
    {

        switch (swipeDirection)
        {
            case Swipe.Up:
                ChooseDirection(UnitDirection.Up);
                break;
            case Swipe.Right:
                ChooseDirection(UnitDirection.Right);
                break;
            case Swipe.Down:
                ChooseDirection(UnitDirection.Down);
                break;
            case Swipe.Left:
                ChooseDirection(UnitDirection.Left);
                break;
            default:
                // Any swipe value other than the four directions steers up.
                ChooseDirection(UnitDirection.Up);
                break;
        }
    }

    #endregion

    private void ChooseDirection(UnitDirection direction)
    {
        // The first real direction after None stops the idle head animation and sets the sprite's
        // scale to v3One times 0.5.
        if (lastAddedDirection == UnitDirection.None && direction != UnitDirection.None)
        {
            skinHeadAnim.enabled = false;
            spriteRenderer.transform.localScale = v3One * 0.5f;
        }

        if (direction != lastAddedDirection)
        {
            // A new direction is added only if it differs from the last one and isn't its
            // opposite. After Left, Right is ignored, while Up and Down are taken. None matches no
            // branch, so it is never added.
            if (direction == UnitDirection.Left && lastAddedDirection != UnitDirection.Right)
                AddDirection(direction);
            else if (direction == UnitDirection.Right && lastAddedDirection != UnitDirection.Left)
                AddDirection(direction);
            else if (direction == UnitDirection.Up && lastAddedDirection != UnitDirection.Down)
                AddDirection(direction);
            else if (direction == UnitDirection.Down && lastAddedDirection != UnitDirection.Up)
                AddDirection(direction);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (Alive)
        {
            GameManager.Instance.MoveAIInView(transform.localPosition);

            SetBoost(BoostButton.Instance.IsTouching);

            // Camera size steps up with tail length: a length of 45 gives 14, 150 gives 20, and
            // 210 or more gives 22.5.
            if (tailLength < 30)
                FollowingCamera.Instance.TargetSize = 12.5f;
            else if (tailLength < 60)
                FollowingCamera.Instance.TargetSize = 14f;
            else if (tailLength < 100)
                FollowingCamera.Instance.TargetSize = 15f;
            else if (tailLength < 150)
                FollowingCamera.Instance.TargetSize = 17.5f;
            else if (tailLength < 210)
                FollowingCamera.Instance.TargetSize = 20f;
            else
                FollowingCamera.Instance.TargetSize = 22.5f;
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (Alive)
        {
            // The outline copies the tail's points each frame and is 0.25 * scale wider at both
            // ends, so it shows as a border around the tail.
            tailHoverRenderer.endWidth = tailRenderer.endWidth + 0.25f * scale;
            tailHoverRenderer.startWidth = tailRenderer.startWidth + 0.25f * scale;

            tailHoverRenderer.positionCount = tailPositions.Count;
            tailHoverRenderer.SetPositions(tailPositions.ToArray());
        }
    }

    public override void Finalize()
    {
        base.Finalize();

        // Hides the outline and the head mask that Born turns on.
        tailHoverRenderer.enabled = false;
        skinHover.enabled = false;
    }

    protected override void ChangeAreaStatus(UnitAreaStatus status)
    {
        if (areaStatus != status)
        {
            // Leaving Danger stops the running countdown, so the player survives if they get back
            // in time.
            if (areaStatus == UnitAreaStatus.Danger)
                StopCoroutine(dangerZoneRoutine);
            areaStatus = status;
            if (areaStatus == UnitAreaStatus.Inside)
                DangerzoneNotifier.Instance.ShowMessage(DangerzoneNotifier.MessageType.None);
            else if (areaStatus == UnitAreaStatus.Warning)
                DangerzoneNotifier.Instance.ShowMessage(DangerzoneNotifier.MessageType.WarningZone);
            // Danger shows no message here; the countdown coroutine updates it every frame with
            // the seconds left.
            if (areaStatus == UnitAreaStatus.Danger)
                dangerZoneRoutine = StartCoroutine(DangerZoneCountDown(Values.Instance.DangerZoneTimer));
        }
    }

    protected override IEnumerator DangerZoneCountDown(float delay)
    {
        while (delay > 0f)
        {
            DangerzoneNotifier.Instance.ShowMessage(DangerzoneNotifier.MessageType.DangerZone, delay);
            // The countdown drops by the frame's time, so it lasts the timer's seconds at any frame rate.
            delay -= Time.deltaTime;
            yield return null;
        }

        // Reached only if the countdown ran out without ChangeAreaStatus stopping it. The death
        // then goes through the game manager, and two analytics events are sent.
        GameManager.Instance.DieProgress(this);

        AnalyticManager.SendEvent("GD_Player_Death_Outside");
        AnalyticManager.LogGD_PlayerEvent("Death", "Outside");
    }

    public void ChangePauseActive()
    {
        characterPauseActive = !characterPauseActive;
    }
}
