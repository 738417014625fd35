/*
 * Popup that shows the captured screenshot with its logo, sized to the image's aspect ratio. From
 * it the player can share the image to Instagram or close back to the menu, and hiding it clears
 * the game's screenshotTaken flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareScreenshotScreen : UIScreen {

    public Button instButton;
    public RawImage ssImage;
    public Image ssHolder;
    public Button closeButton;
    public float holderBorderThickness;

    private Texture2D texture;

    // Start is called before the first frame update
    void Start () {
        instButton.onClick.AddListener (ShareOnInstagram);
        closeButton.onClick.AddListener (() => {
            UIScreenController.Instance.OpenMenu ();
        });
    }

    public override void ShowScreen () {
        base.ShowScreen ();
        AnalyticManager.SendEvent ("UI_Popup_Screenshot");
        AnalyticManager.LogUI_PopupEvent ("Screenshot", string.Empty);
        ssImage.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
        // Keeps the current height and derives the width from the texture's aspect, so height 400
        // with a 1080x1920 texture gives width 225.
        Vector2 size = new Vector2 (ssImage.rectTransform.sizeDelta.y * ((float) ssImage.texture.width / (float) ssImage.texture.height), ssImage.rectTransform.sizeDelta.y);
        ssImage.rectTransform.sizeDelta = size;
        // The holder frame is the image size plus the border on each side, so 225x400 with
        // thickness 5 gives 235x410.
        ssHolder.rectTransform.sizeDelta = new Vector2 (size.x + holderBorderThickness * 2, size.y + holderBorderThickness * 2);
    }

    public override void HideScreen () {
        base.HideScreen ();
        GameManager.Instance.screenshotTaken = false;
    }

    public void ShareOnInstagram () {
        if (ssImage.texture != null) {
            AnalyticManager.SendEvent ("UI_Button_ScreenshotPopup_Share");
            AnalyticManager.LogUI_ButtonEvent ("ScreenshotPopup", "Share", null);
            UM_ShareUtility.InstagramShare ("Hey! Look at that awesome screenshot from #snixio ! " + Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
        } else {
            Debug.Log ("null");
        }
    }

}
