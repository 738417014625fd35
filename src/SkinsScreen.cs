/*
 * Skins screen: on show it opens one skin page and requests a rewarded ad if none is loaded, and
 * on hide it closes all pages. Each page selection recolors every divider line to that page's
 * color.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinsScreen : UIScreen
{
    public Button closeButton;

    public RectTransform skinContainer;

    [SerializeField]
    Image[] lines;

    /// <summary>
    /// Subscribed in Awake and removed in OnDestroy, so the handler stays attached for the object's
    /// lifetime only.
    /// </summary>
    void Awake()
    {
        SkinPage.onPageSelected += Handle_SelectedPage;
    }

    void OnDestroy()
    {
        SkinPage.onPageSelected -= Handle_SelectedPage;
    }

    void Start()
    {
        closeButton.onClick.AddListener(() => { UIScreenController.Instance.OpenMenu(); });
    }

    public override void ShowScreen()
    {
        base.ShowScreen();
        // The first show after new skins were added opens the Christmas page and sets the flag, so
        // later shows return to the selected skin's page.
        if(SkinCollection.Instance.isNewSkinAdded && !SkinCollection.Instance.SkinsScreenOpenedAfterSkinUpdate)
        {
            SkinCollection.Instance.SkinsScreenOpenedAfterSkinUpdate = true;
            SkinCollection.Instance.OpenSkinPage(SkinPageType.Christmas);
        }
        else
        {
            SkinCollection.Instance.OpenSkinPage(SkinCollection.Instance.selectedSkinItem.pageType);
        }
        
        if (!AdManager.Instance.IsRewardedAdLoaded())
        {
            AdManager.Instance.RequestRewardedAd();
        }
    }

    public override void HideScreen()
    {
        base.HideScreen();
        SkinCollection.Instance.CloseAllSkinPages();
    }

    void Handle_SelectedPage(SkinPage page)
    {
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].color = page.pageColor;
        }
    }
}
