/*
 * Carousel for picking a game mode by dragging sideways. A drag scrubs the "ModeSelection"
 * animation by normalized time, and time bands choose which of five buttons is centered. The
 * sibling order is then rebuilt so the centered button draws on top. When the drag ends, a
 * coroutine eases the time to the centered button's node, saves it as the selected mode in
 * PlayerPrefs and selects that button. Drags are ignored while that coroutine runs, and only the
 * pointer that began a drag can move or end it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ModeSelector : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    private string[] modeNames = { "Classic Arena", "Coming Soon", "Coming Soon", "Coming Soon", "Coming Soon" };

    public Image tutorialImage;
    public TextMeshProUGUI modeName;
    public RectTransform rectTransform;

    private Vector3 startPos;
    private float currTime;
    /// <summary>
    /// currentIndex starts at -1, which no center value matches, so the first OrderChildren call
    /// always reorders and sets the name.
    /// </summary>
    private int startIndex, currentIndex = -1;

    private ModeButton[] modeButtons;

    public Animator animator;
    /// <summary>
    /// With five buttons this is 1/6, so button k sits at time (k + 1) / 6: about 0.167, 0.333,
    /// 0.5, 0.667 and 0.833.
    /// </summary>
    private float distBetweenAnimNodes;

    private bool choosing, moveable;

    private int pointerId;

    public int SelectedGameMode
    {
        get { return PlayerPrefs.GetInt("SelectedGameMode", 0); }
        set
        {
            // Only the setter clamps. The getter returns whatever PlayerPrefs holds, defaulting to
            // 0.
            value = Mathf.Clamp(value, 0, 4);
            PlayerPrefs.SetInt("SelectedGameMode", value);
        }
    }

    private void Start()
    {
        modeButtons = GetComponentsInChildren<ModeButton>();
        distBetweenAnimNodes = 1f / (modeButtons.Length + 1);

        moveable = true;

        ChangePosition(distBetweenAnimNodes * (SelectedGameMode + 1));

        tutorialImage.sprite = modeButtons[SelectedGameMode].buttonImage.sprite;
        modeButtons[SelectedGameMode].Select();
        tutorialImage.gameObject.SetActive(modeButtons[SelectedGameMode].IsAvailable);
    }

    #region DragHandler

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!moveable || choosing)
            return;

        pointerId = eventData.pointerId;

        choosing = true;
        startPos = eventData.position;
        startIndex = SelectedGameMode;

        tutorialImage.gameObject.SetActive(false);
        modeButtons[SelectedGameMode].Deselect();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!moveable || !choosing)
            return;

        if (pointerId != eventData.pointerId)
            return;

        // Dragging left raises the time: with a rect 1000 wide, a delta of -50 adds 0.05.
        float newTime = currTime - eventData.delta.x / rectTransform.sizeDelta.x;

        if (newTime != currTime)
        {
            ChangePosition(newTime);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!moveable || !choosing || pointerId != eventData.pointerId)
            return;

        // Snaps to the node of the button that was centered when the drag ended.
        StartCoroutine(MovePositionRoutine((currentIndex + 1) * distBetweenAnimNodes));
    }

    #endregion

    /// <summary>
    /// Ordering children by center child
    /// </summary>
    /// <param name="center">Center child index</param>
    private void OrderChildren(int center)
    {
        if (currentIndex == center)
            return;

        currentIndex = center;

        // Later siblings draw over earlier ones, so each branch leaves the centered button last
        // and the farthest buttons first. For example, center 2 ends in the order 0, 1, 4, 3, 2.
        // The branches use indices up to 4 directly, so five buttons are expected.
        if (center == 0)
        {
            for (int i = 0, l = modeButtons.Length; i < l; i++)
            {
                modeButtons[i].transform.SetAsFirstSibling();
            }
        }
        else if (center == 1)
        {
            modeButtons[0].transform.SetAsLastSibling();
            for (int l = 2; l < modeButtons.Length; l++)
            {
                modeButtons[l].transform.SetAsFirstSibling();
            }
            modeButtons[1].transform.SetAsLastSibling();
        }
        else if (center == 2)
        {
            modeButtons[0].transform.SetSiblingIndex(0);
            modeButtons[1].transform.SetSiblingIndex(1);
            modeButtons[4].transform.SetSiblingIndex(2);
            modeButtons[3].transform.SetSiblingIndex(3);
            modeButtons[2].transform.SetAsLastSibling();
        }
        else if (center == 3)
        {
            for (int l = 0; l < 3; l++)
            {
                modeButtons[l].transform.SetAsLastSibling();
            }
            modeButtons[4].transform.SetAsLastSibling();
            modeButtons[3].transform.SetAsLastSibling();
        }
        else if (center == modeButtons.Length - 1)
        {
            for (int i = 0, l = modeButtons.Length; i < l; i++)
            {
                modeButtons[i].transform.SetAsLastSibling();
            }
        }

        modeName.text = modeNames[currentIndex];
    }

    private void ChangePosition(float time)
    {
        time = Mathf.Clamp01(time);
        currTime = time;

        // The bounds sit about midway between nodes (0.25 between 1/6 and 1/3, 0.42 near 5/12), so
        // the nearest node wins. For example, 0.3 picks button 1.
        if (currTime <= 0.25f)
        {
            OrderChildren(0);
        }
        else if (currTime > 0.25f && currTime <= 0.42f)
        {
            OrderChildren(1);
        }
        else if (currTime > 0.42f && currTime <= 0.58f)
        {
            OrderChildren(2);
        }
        else if (currTime > 0.58f && currTime <= 0.75f)
        {
            OrderChildren(3);
        }
        else if (currTime > 0.75f)
        {
            OrderChildren(4);
        }

        animator.Play("ModeSelection", 0, time);
    }

    private IEnumerator MovePositionRoutine(float time)
    {
        moveable = false;

        modeButtons[SelectedGameMode].Deselect();

        while (currTime != time)
        {
            // Moves 0.02 per frame. MoveTowards lands exactly on the target, so the loop ends:
            // going from 0.30 to 1/3 takes two frames.
            ChangePosition(Mathf.MoveTowards(currTime, time, 0.02f));
            yield return null;
        }

        // The target node lies inside the current band, so currentIndex is the button the drag
        // settled on.
        SelectedGameMode = currentIndex;
        modeButtons[SelectedGameMode].Select();
        tutorialImage.gameObject.SetActive(modeButtons[SelectedGameMode].IsAvailable);
        tutorialImage.sprite = modeButtons[SelectedGameMode].buttonImage.sprite;

        moveable = true;
        choosing = false;
    }
}
