/*
 * Shows each newly unlocked skin in turn from the shared SkinCollection.Instance.IndexList queue,
 * and leaves for another screen once that queue is empty. ShowScreen and the close button both go
 * through ChangeStatus, so every close either moves on to the next queued skin or navigates away.
 * The share button posts a screenshot of the displayed skin, and reuses the cached capture when it
 * belongs to that skin.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CongratsScreen : UIScreen
{
    public GameObject panel;
    public Image skinHead;
    public Image skinTail;
    public Image skinOutlineImage;
    public Button closeButton;
    public Button instagramButton;
    public TextMeshProUGUI shareButtonText;
    private string nameOfSkin;
    private SkinObject currentSkinObject;

    private int currentIndex;
    private int shotenIndex;

    public Sprite twitterSprite;

    public void Awake()
    {
        closeButton.onClick.AddListener(ChangeStatus);
        instagramButton.onClick.AddListener(ShareOnInstagram);
    }


    public override void ShowScreen()
    {
        base.ShowScreen();
        currentIndex = -1;
        ChangeStatus();

        // Sent after ChangeStatus, so nameOfSkin holds the skin that ChangeStatus has just taken
        // from the queue.
        AnalyticManager.SendEvent(string.Format("UI_Popup_UnlockedSkin_{0}", nameOfSkin));
        AnalyticManager.LogUI_PopupEvent("UnlockedSkin", nameOfSkin);
    }

    public void ChangeStatus()
    {
        if (SkinCollection.Instance.IndexList.Count > 0)
        {
            // Takes the head of the queue and then removes it. With [3, 7] queued, one call shows
            // skin 3 and leaves [7], and the next call shows skin 7 and empties the list.
            currentIndex = SkinCollection.Instance.IndexList[0];
            currentSkinObject = SkinStoreManager.Instance.SkinStore.skinObjects[currentIndex];
            skinHead.sprite = currentSkinObject.skinSprites.headSprite;
            skinTail.sprite = currentSkinObject.skinSprites.tailSprite;
            nameOfSkin = currentSkinObject.name;

            SkinCollection.Instance.IndexList.RemoveAt(0);
        }
        else
        {
            // With the queue empty, a set screenshotTaken flag sends the user to the screenshot
            // screen first. Otherwise the user goes back to the skins screen if they came from it,
            // or to the menu.
            if (!GameManager.Instance.screenshotTaken)
            {
                if (UIScreenController.Instance.PreviousScreenType == UIScreenType.Skins)
                {
                    UIScreenController.Instance.OpenSkins();
                }
                else
                {
                    UIScreenController.Instance.OpenMenu();
                }
            }
            else
            {
                UIScreenController.Instance.OpenScreenshot();
            }
        }
    }

    public void ShareOnInstagram()
    {
        // Disabled so repeat taps do nothing while a capture is pending; it is enabled again after
        // the share call.
        instagramButton.enabled = false;

        Texture2D cachedShot = CaptureScreenshot.instance.SkinShotTexture;
        // The cached texture is reused only when its name equals the current skin's name.
        // Otherwise a fresh capture of currentIndex is requested, and the share runs in its
        // completion callback.
        if (cachedShot == null || !cachedShot.name.Equals(currentSkinObject.name))
        {
            CaptureScreenshot.instance.TakeSkinShoot(currentIndex, () =>
            {
                if (CaptureScreenshot.instance.SkinShotTexture != null)
                {
                    UM_ShareUtility.InstagramShare("Hey! Check out #snixio. I've got a new skin! " + Utils.StorePageURL,
                        CaptureScreenshot.instance.SkinShotTexture);
                    instagramButton.enabled = true;

                    AnalyticManager.SendEvent(string.Format("UI_Button_UnlockedSkinPopup_Instagram_{0}", nameOfSkin));
                    AnalyticManager.LogUI_ButtonEvent("UnlockedSkinPopup", "Instagram",
                        new AnalyticExtra("SkinName", nameOfSkin));
                }
            });
        }
        else
        {
            UM_ShareUtility.InstagramShare("Hey! Check out #snixio. I've got a new skin! " + Utils.StorePageURL,
                cachedShot);
            instagramButton.enabled = true;

            AnalyticManager.SendEvent(string.Format("UI_Button_UnlockedSkinPopup_Instagram_{0}", nameOfSkin));
            AnalyticManager.LogUI_ButtonEvent("UnlockedSkinPopup", "Instagram",
                new AnalyticExtra("SkinName", nameOfSkin));
        }
    }
}
