/*
 * One cell in the skin grid, bound to an entry of the skin store by skinIndex. Initialize loads
 * that entry and sets the lock, selected and sprite states. A click raises the static
 * OnSkinItemClicked with the item and skin indices. Whether the item is selected comes from the
 * persisted SelectedItemIndex rather than from a field.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinItem : MonoBehaviour {
    
    private AnalyticExtra skinNameAnalytic;
    protected SkinObject skinObject;
    public Button button;
    public Image itemImage;
    public GameObject selectedPanel;
    public GameObject hoverPanel;
    public GameObject lockPanel;
    public Image lockIcon;
    public SkinPageType pageType;
    public int itemIndex;
    public int skinIndex;
    public bool isNew;
    public GameObject newBanner;

    public delegate void SkinItemAction (int itemIndex, int skinIndex);
    /// <summary>
    /// Static, so one subscriber hears clicks from every item.
    /// </summary>
    public static event SkinItemAction OnSkinItemClicked;

    private bool notified;
    private bool initialized;

    void FireItemClickEvent () {

        // Analytics are sent only when something subscribes to the click event.
        if (OnSkinItemClicked != null) {
            OnSkinItemClicked (itemIndex, skinIndex);
            AnalyticManager.SendEvent (string.Format ("UI_Button_SkinScreen_Navigate_{0}", SkinStoreManager.Instance.SkinStore.skinObjects[skinIndex].name));
            AnalyticManager.LogUI_ButtonEvent ("SkinScreen", "Navigate", new AnalyticExtra ("SkinName", SkinStoreManager.Instance.SkinStore.skinObjects[skinIndex].name));
        }
    }
    public SkinObject SkinObject { get { return skinObject; } }

    public bool selected {
        get {
            return SkinCollection.Instance.SelectedItemIndex == this.itemIndex;
        }
    }

    [HideInInspector]
    public bool Notified {
        get { return notified; }
        set { notified = value; }
    }

    public virtual void Initialize () {
        initialized = true;
        // skinIndex must be set before this call and lie within skinObjects.
        skinObject = SkinStoreManager.Instance.SkinStore.skinObjects[skinIndex];
        if (skinObject.Opened) {
            lockPanel.SetActive (false);
            // An opened skin shows as selected or not according to the stored selection.
            if (selected) {
                SelectItem ();
            } else {
                DeselectItem ();
            }

        } else {
            // A locked shareable skin shows its platform's lock icon and registers this item with
            // Utils under that platform; a platform outside the four keeps the current sprite.
            if (skinObject.skinType == SkinType.Shareable) {
                lockIcon.gameObject.SetActive (true);
                if (skinObject.skinPlatform == SkinPlatform.Facebook) {
                    lockIcon.sprite = SkinStoreManager.Instance.facebookLockSprite;
                    Utils.instance.facebookSkinItem = this;
                } else if (skinObject.skinPlatform == SkinPlatform.Twitter) {
                    lockIcon.sprite = SkinStoreManager.Instance.twitterLockSprite;
                    Utils.instance.twitterSkinItem = this;
                } else if (skinObject.skinPlatform == SkinPlatform.Youtube) {
                    lockIcon.sprite = SkinStoreManager.Instance.youtubeLockSprite;
                    Utils.instance.youtubeSkinItem = this;
                } else if (skinObject.skinPlatform == SkinPlatform.Instagram) {
                    lockIcon.sprite = SkinStoreManager.Instance.instagramLockSprite;
                    Utils.instance.instagramSkinItem = this;
                }
            } else if (skinObject.skinType == SkinType.Condition) {
                lockIcon.gameObject.SetActive (true);
                // WatchAd skins get the video icon and other conditions get the plain lock; any
                // other skin type leaves the icon's state unchanged.
                if (skinObject.skinCondition == SkinCondition.WatchAd) {
                    lockIcon.sprite = SkinStoreManager.Instance.videoLockSprite;
                } else {
                    lockIcon.sprite = SkinStoreManager.Instance.lockSprite;
                }

            }
            lockPanel.SetActive (true);
            selectedPanel.SetActive (false);
        }
        itemImage.sprite = skinObject.skinSprites.headSprite;
        button.onClick.AddListener (FireItemClickEvent);
    }

    public void ChangeHoverStatus (bool status) {
        hoverPanel.SetActive (status);
    }

    public virtual void SelectItem () {
        ChangeHoverStatus (true);
        // Selecting also hides the lock panel, so a selected item never looks locked.
        lockPanel.SetActive (false);
        selectedPanel.SetActive (true);
    }

    public virtual void DeselectItem () {
        ChangeHoverStatus (false);
        // Deselecting leaves the lock panel as it is.
        selectedPanel.SetActive (false);
    }

}
