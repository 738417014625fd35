/*
 * Mode-select button that shows a play or lock icon, plays a selection animation, and asks the
 * menu screen to start its mode when clicked while selected. Its index is its sibling position,
 * read once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModeButton : MonoBehaviour
{
    private int index;
    private bool unlocked;

    public Button button;
    public Image buttonImage;
    public Image statusImage;
    public Sprite lockSprite, playSprite;
    public Animator buttonAnim;

    [SerializeField]
    private bool isAvailable;
    public bool IsAvailable => isAvailable;

    private bool selected;

    private void Awake()
    {
        // Read only once, so when ModeSelector later reorders siblings, this index stays the same.
        index = transform.GetSiblingIndex();
        button.onClick.AddListener(StartGame);
    }

    private void OnEnable()
    {
        button.enabled = true;
        // The first button always shows the play icon, whatever unlocked holds.
        if (unlocked || index == 0)
        {
            statusImage.sprite = playSprite;
            statusImage.rectTransform.pivot = new Vector2(0.4f, 0.5f);
        }
        else
        {
            statusImage.sprite = lockSprite;
            statusImage.rectTransform.pivot = new Vector2(0.5f, 0.5f);
        }
    }

    private void StartGame()
    {
        // A click on a button that isn't selected does nothing. Disabling the button stops
        // repeated clicks until OnEnable turns it back on.
        if (selected)
        {
            button.enabled = false;
            UIScreenController.Instance.menuScreen.Handle_PlayButtonClick(index);
        }
    }

    public void Select()
    {
        selected = true;
        buttonAnim.enabled = true;
        buttonAnim.Play("Play", 0, 0f);
    }

    public void Deselect()
    {
        selected = false;
        buttonAnim.Play("Play", 0, 1f);
        // Applies that frame now, since a disabled animator no longer evaluates.
        buttonAnim.Update(0f);
        buttonAnim.enabled = false;
    }
}
