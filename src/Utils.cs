/*
 * Counts app sessions, caps the frame rate at 60, and runs a single rotating social-media button
 * that opens a platform page and can unlock a matching skin. Only one of the four platform buttons
 * is visible at a time. Its platform name persists in PlayerPrefs, and a separate per-platform
 * flag records that its page has been opened. A press logs analytics, then starts a coroutine that
 * tries the platform's app link, waits, and falls back to the web page if the app never lost
 * focus. The coroutine then calls NextPlatformButton to choose the next button and update the
 * analytics user property, and unlocks the platform's skin item if it is still locked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System;

public class Utils : MonoBehaviour {

    /// <summary>
    /// Raised by the SessionCount setter after every stored change, both at launch and after a long
    /// enough pause.
    /// </summary>
    public delegate void SessionEvent();

    public static event SessionEvent OnSessionCountChanged;

    /// <summary>
    /// The one platform button currently active, chosen in Start and replaced by each
    /// NextPlatformButton call.
    /// </summary>
    private GameObject currentPlatformButton;

    /// <summary>
    /// Holds a SkinPlatform name as text. It stays empty until NextPlatformButton first writes it,
    /// and Start treats empty as Facebook.
    /// </summary>
    public string CurrentPlatformButtonName {
        get { return PlayerPrefs.GetString("CurrentPlatformButtonName", string.Empty); }
        set { PlayerPrefs.SetString("CurrentPlatformButtonName", value); }
    }

    /// <summary>
    /// True only when all four platform pages have been opened at least once.
    /// </summary>
    public bool AllPlatformOpened {
        get { 
            return IsPlatformPageOpened(SkinPlatform.Facebook) 
                && IsPlatformPageOpened(SkinPlatform.Youtube) 
                && IsPlatformPageOpened(SkinPlatform.Instagram) 
                && IsPlatformPageOpened(SkinPlatform.Twitter);
        }
    }

    /// <summary>
    /// Filled in by Start, so these static URLs and their getters return null until a Utils
    /// instance has started.
    /// </summary>
    private static string storePageURL, storePageURLRate;
    private static string facebookPageURL, facebookAppURL;
    private static string twitterPageURL, twitterAppURL;
    private static string youtubePageURL, youtubeAppURL;
    private static string instagramPageURL, instagramAppURL;

    public static string StorePageURL {
        get { return storePageURL; }
    }

    public static string StorePageURLRate {
        get { return storePageURLRate; }
    }

    public static string FacebookPageURL {
        get { return facebookPageURL; }
    }

    public static string FacebookAppURL {
        get { return facebookAppURL; }
    }

    public static string TwitterPageURL {
        get { return twitterPageURL; }
    }

    public static string TwitterAppURL {
        get { return twitterAppURL; }
    }

    public static string YoutubePageURL {
        get { return youtubePageURL; }
    }

    public static string YoutubeAppURL {
        get { return youtubeAppURL; }
    }

    public static string InstagramPageURL {
        get { return instagramPageURL; }
    }

    public static string InstagramAppURL {
        get { return instagramAppURL; }
    }

    /// <summary>
    /// OnApplicationPause writes pauseTime and leftApp. The page routines clear leftApp just before
    /// opening an app link and read it afterwards to learn whether focus left the app.
    /// </summary>
    private DateTime pauseTime;
    private bool leftApp;
    /// <summary>
    /// Per-platform guards that ignore repeat presses of the same platform while its routine is
    /// still running.
    /// </summary>
    private bool facebookPageOppening, twitterOppening, youtubeOppening, instagramOppening;
    /// <summary>
    /// Stops OnApplicationPause from counting a resumed session until Start has run and counted the
    /// launch itself.
    /// </summary>
    private bool started;

    /// <summary>
    /// Assigned from outside, and a null item means that platform's routine unlocks no skin.
    /// </summary>
    [HideInInspector]
    public SkinItem twitterSkinItem, facebookSkinItem, youtubeSkinItem, instagramSkinItem;

    public Button facebookButton, twitterButton, youtubeButton, instagramButton;

    public static Utils instance;
    private string socialProperty;

    /// <summary>
    /// A duplicate is destroyed, but it still sets the frame rate because the assignment sits
    /// outside the branch.
    /// </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(gameObject);
        }
        
        Application.targetFrameRate = 60;        
    }

    void Start() {
        facebookPageURL = "https://www.facebook.com/examplestudio";
        twitterPageURL = "https://www.twitter.com/examplestudio";
        youtubePageURL = "https://www.youtube.com/examplestudio"; 
        instagramPageURL = "https://www.instagram.com/examplestudio";
        // Both store links are built from the running app's own bundle identifier.
        storePageURL = "http://play.google.com/store/apps/details?id=" + Application.identifier;
        storePageURLRate = "market://details?id=" + Application.identifier;

        facebookAppURL = "fb://page/FACEBOOK_PAGE_ID";
        twitterAppURL = "twitter://user?screen_name=examplestudio";
        youtubeAppURL = "https://youtube.com/examplestudio"; 
        instagramAppURL = "instagram://user?username=examplestudio";

        started = true;
        // Each launch counts one session and fires OnSessionCountChanged through the setter.
        SessionCount++;

        facebookButton.onClick.AddListener(OpenFacebookPage);
        twitterButton.onClick.AddListener(OpenTwitterPage);
        youtubeButton.onClick.AddListener(OpenYoutubePage);
        instagramButton.onClick.AddListener(OpenInstagramPage);

        // All four buttons are hidden first so that exactly one ends up visible. An empty or
        // Facebook name picks Facebook, and any name that is not Youtube or Instagram falls
        // through to Twitter.
        twitterButton.gameObject.SetActive(false);
        facebookButton.gameObject.SetActive(false);
        youtubeButton.gameObject.SetActive(false);
        instagramButton.gameObject.SetActive(false);

        if(CurrentPlatformButtonName.Equals(SkinPlatform.Facebook.ToString()) ||
            string.IsNullOrEmpty(CurrentPlatformButtonName)) {
            currentPlatformButton = facebookButton.gameObject;
        } else if(CurrentPlatformButtonName.Equals(SkinPlatform.Youtube.ToString())) {
            currentPlatformButton = youtubeButton.gameObject;
        } else if(CurrentPlatformButtonName.Equals(SkinPlatform.Instagram.ToString())) {
            currentPlatformButton = instagramButton.gameObject;
        } else {
            currentPlatformButton = twitterButton.gameObject;
        }

        currentPlatformButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Read from PlayerPrefs on every access. The private setter is the only way the count changes,
    /// through the increment in Start and on resume.
    /// </summary>
    public int SessionCount {
        get { return PlayerPrefs.GetInt("AppSessionCount", 0); }
        private set {
            PlayerPrefs.SetInt("AppSessionCount", value);

            if (OnSessionCountChanged != null)
                OnSessionCountChanged();
        }
    }


    /// <summary>
    /// A resume counts a new session only when at least 60 seconds passed since the pause: a 45
    /// second pause adds nothing, while a 90 second pause adds one. Pausing also sets leftApp,
    /// which tells a running page routine that its app link took the user away.
    /// </summary>
    void OnApplicationPause(bool paused) {
        if(paused) {
            pauseTime = DateTime.Now;
            leftApp = true;
        }
        else {
            if(started) {
                if ((DateTime.Now - pauseTime).TotalSeconds >= 60)
                    SessionCount++;
            }
        }
    }

    /// <summary>
    /// Sets the minimum pointer movement in pixels before the current EventSystem treats a press as
    /// a drag.
    /// </summary>
    public void SetDragThreshold(int targetThreshold) {
        EventSystem.current.pixelDragThreshold = targetThreshold;
    }

    /// <summary>
    /// Logs analytics only when the Menu or Skins screen is current; on any other screen it just
    /// starts the routine. Presses while the Facebook routine runs are ignored. The other three
    /// Open methods follow the same pattern with their own guard, events and routine.
    /// </summary>
    public void OpenFacebookPage() {
        if(!facebookPageOppening) {
            if(UIScreenController.Instance.CurrentScreenType == UIScreenType.Menu) {
                AnalyticManager.SendEvent(AnalyticManager.MainMenuFacebook);
                AnalyticManager.LogUI_ButtonEvent("MainMenu", "Facebook");
            }else if(UIScreenController.Instance.CurrentScreenType == UIScreenType.Skins) {
                AnalyticManager.SendEvent(AnalyticManager.SkinsFacebook);
                AnalyticManager.LogUI_ButtonEvent("SkinScreen", "Facebook");
            }
            StartCoroutine(OpenFacebookPageRoutine());
        }
    }

    public void OpenTwitterPage() {
        if(!twitterOppening) {
            if(UIScreenController.Instance.CurrentScreenType == UIScreenType.Menu) {
                AnalyticManager.SendEvent(AnalyticManager.MainMenuTwitter);
                AnalyticManager.LogUI_ButtonEvent("MainMenu", "Twitter");
            } else if(UIScreenController.Instance.CurrentScreenType == UIScreenType.Skins) {
                AnalyticManager.SendEvent(AnalyticManager.SkinsTwitter);
                AnalyticManager.LogUI_ButtonEvent("SkinScreen", "Twitter");
            }
            StartCoroutine(OpenTwitterPageRoutine());
        }
    }

    public void OpenYoutubePage() {
        if(!youtubeOppening) {
            if(UIScreenController.Instance.CurrentScreenType == UIScreenType.Menu) {
                AnalyticManager.SendEvent(AnalyticManager.MainMenuYoutube);
                AnalyticManager.LogUI_ButtonEvent("MainMenu", "Youtube");
            } else if(UIScreenController.Instance.CurrentScreenType == UIScreenType.Skins) {
                AnalyticManager.SendEvent(AnalyticManager.SkinsYoutube);
                AnalyticManager.LogUI_ButtonEvent("SkinScreen", "Youtube");
            }
            StartCoroutine(OpenYoutubePageRoutine());
        }
    }

    public void OpenInstagramPage() {
        if(!instagramOppening) {
            if(UIScreenController.Instance.CurrentScreenType == UIScreenType.Menu) {
                AnalyticManager.SendEvent(AnalyticManager.MainMenuInstagram);
                AnalyticManager.LogUI_ButtonEvent("MainMenu", "Instagram");
            } else if(UIScreenController.Instance.CurrentScreenType == UIScreenType.Skins) {
                AnalyticManager.SendEvent(AnalyticManager.SkinsInstagram);
                AnalyticManager.LogUI_ButtonEvent("SkinScreen", "Instagram");
            }
            StartCoroutine(OpenInstagramPageRoutine());
        }
    }

    /// <summary>
    /// Once all four pages have been opened, the button cycles Facebook, Youtube, Instagram,
    /// Twitter and back to Facebook, and an empty or unknown name restarts at Facebook. Before
    /// that, it jumps to the first platform in the same order whose page is still unopened. For
    /// example, with Facebook and Youtube opened, Instagram is shown next whatever is current.
    /// </summary>
    public void NextPlatformButton() {
        twitterButton.gameObject.SetActive(false);
        facebookButton.gameObject.SetActive(false);
        youtubeButton.gameObject.SetActive(false);
        instagramButton.gameObject.SetActive(false);

        if(AllPlatformOpened) {
            if(CurrentPlatformButtonName.Equals(SkinPlatform.Facebook.ToString())) {
                CurrentPlatformButtonName = SkinPlatform.Youtube.ToString();
                currentPlatformButton = youtubeButton.gameObject;
            } else if(CurrentPlatformButtonName.Equals(SkinPlatform.Youtube.ToString())) {
                CurrentPlatformButtonName = SkinPlatform.Instagram.ToString();
                currentPlatformButton = instagramButton.gameObject;
            } else if(CurrentPlatformButtonName.Equals(SkinPlatform.Instagram.ToString())) {
                CurrentPlatformButtonName = SkinPlatform.Twitter.ToString();
                currentPlatformButton = twitterButton.gameObject;
            } else {
                CurrentPlatformButtonName = SkinPlatform.Facebook.ToString();
                currentPlatformButton = facebookButton.gameObject;
            }
        } else {
            if(!IsPlatformPageOpened(SkinPlatform.Facebook)) {
                CurrentPlatformButtonName = SkinPlatform.Facebook.ToString();
                currentPlatformButton = facebookButton.gameObject;
            }else if(!IsPlatformPageOpened(SkinPlatform.Youtube)) {
                CurrentPlatformButtonName = SkinPlatform.Youtube.ToString();
                currentPlatformButton = youtubeButton.gameObject;
            } else if(!IsPlatformPageOpened(SkinPlatform.Instagram)) {
                CurrentPlatformButtonName = SkinPlatform.Instagram.ToString();
                currentPlatformButton = instagramButton.gameObject;
            } else if(!IsPlatformPageOpened(SkinPlatform.Twitter)) {
                CurrentPlatformButtonName = SkinPlatform.Twitter.ToString();
                currentPlatformButton = twitterButton.gameObject;
            } else {
                CurrentPlatformButtonName = SkinPlatform.Facebook.ToString();
                currentPlatformButton = facebookButton.gameObject;
            }
        }

        currentPlatformButton.gameObject.SetActive(true);
        // The analytics property is refreshed after every button change, so it reflects the page
        // just marked as opened.
        SetUserSocialProperty();
    }

    /// <summary>
    /// Builds the analytics value from opened pages in the fixed order F, T, Y, I, independent of
    /// the button order. For example, Facebook and Youtube opened gives "FY", none gives an empty
    /// string, and all four give "FTYI".
    /// </summary>
    private void SetUserSocialProperty() {
        socialProperty = string.Empty;
        if(!AllPlatformOpened) {
            if(IsPlatformPageOpened(SkinPlatform.Facebook)) {
                socialProperty += "F";
            }
            if(IsPlatformPageOpened(SkinPlatform.Twitter)) {
                socialProperty += "T";
            }
            if(IsPlatformPageOpened(SkinPlatform.Youtube)) {
                socialProperty += "Y";
            }
            if(IsPlatformPageOpened(SkinPlatform.Instagram)) {
                socialProperty += "I";
            }
        } else {
            socialProperty = "FTYI";
        }
        AnalyticManager.SetFirebaseUserProperty("Social", socialProperty);
    }

    /// <summary>
    /// The key is the enum name followed by "PageOpened". OpenPlatformPage writes 1 to the same
    /// key, and nothing here ever clears it.
    /// </summary>
    private bool IsPlatformPageOpened(SkinPlatform platform) {
        return PlayerPrefs.GetInt(string.Format("{0}PageOpened", platform), 0) == 1;
    }

    private void OpenPlatformPage(SkinPlatform platform) {
        PlayerPrefs.SetInt(string.Format("{0}PageOpened", platform), 1);
    }

    /// <summary>
    /// The page is marked opened as soon as the routine starts, before any link is followed.
    /// leftApp is cleared just before the app link so that only a pause caused by that link is
    /// seen. If the app lost focus within 0.75 seconds, the app link is taken to have worked;
    /// otherwise the web page is opened instead.
    /// </summary>
    public IEnumerator OpenFacebookPageRoutine() {
        facebookPageOppening = true;
        OpenPlatformPage(SkinPlatform.Facebook);
        leftApp = false;
        Application.OpenURL(facebookAppURL);

        yield return new WaitForSeconds(0.75f);

        if(leftApp) {
            leftApp = false;
        } else {
            Application.OpenURL(facebookPageURL);
            yield return new WaitForSeconds(0.1f);
        }

        // The next button is chosen before the guard is cleared. The skin is unlocked and the
        // congrats screen opened only when an item is assigned and its skin is still locked,
        // whichever link was followed.
        NextPlatformButton();
        facebookPageOppening = false;
        if(facebookSkinItem != null) {
            if(!facebookSkinItem.SkinObject.Opened) {
                yield return new WaitForSeconds(0.1f);
                SkinCollection.Instance.OpenSkinItem(facebookSkinItem);
                UIScreenController.Instance.OpenCongrats();
            }
        }

    }

    /// <summary>
    /// Same flow as the Facebook routine, using Twitter's app and web links, guard and skin item.
    /// </summary>
    public IEnumerator OpenTwitterPageRoutine() {
        twitterOppening = true;
        OpenPlatformPage(SkinPlatform.Twitter);
        leftApp = false;
        Application.OpenURL(twitterAppURL);

        yield return new WaitForSeconds(0.75f);

        if(leftApp) {
            leftApp = false;
        } else {
            Application.OpenURL(twitterPageURL);
            yield return new WaitForSeconds(0.1f);
        }

        NextPlatformButton();
        twitterOppening = false;
        if(twitterSkinItem != null) {
            if(!twitterSkinItem.SkinObject.Opened) {
                yield return new WaitForSeconds(0.1f);
                SkinCollection.Instance.OpenSkinItem(twitterSkinItem);
                UIScreenController.Instance.OpenCongrats();
            }
        }

    }

    /// <summary>
    /// Same flow as the Facebook routine, except the Youtube app link is itself an https address,
    /// so the first attempt already goes through the browser or an app that handles that address.
    /// </summary>
    public IEnumerator OpenYoutubePageRoutine() {
        youtubeOppening = true;
        OpenPlatformPage(SkinPlatform.Youtube);
        leftApp = false;
        Application.OpenURL(youtubeAppURL);

        yield return new WaitForSeconds(0.75f);

        if(leftApp) {
            leftApp = false;
        } else {
            Application.OpenURL(youtubePageURL);
            yield return new WaitForSeconds(0.1f);
        }

        NextPlatformButton();
        youtubeOppening = false;
        if(youtubeSkinItem != null) {
            if(!youtubeSkinItem.SkinObject.Opened) {
                yield return new WaitForSeconds(0.1f);
                SkinCollection.Instance.OpenSkinItem(youtubeSkinItem);
                UIScreenController.Instance.OpenCongrats();
            }
        }

    }

    /// <summary>
    /// Same flow as the Facebook routine, using Instagram's app and web links, guard and skin item.
    /// </summary>
    public IEnumerator OpenInstagramPageRoutine() {
        instagramOppening = true;
        OpenPlatformPage(SkinPlatform.Instagram);
        leftApp = false;
        Application.OpenURL(instagramAppURL);

        yield return new WaitForSeconds(0.75f);

        if(leftApp) {
            leftApp = false;
        } else {
            Application.OpenURL(instagramPageURL);
            yield return new WaitForSeconds(0.1f);
        }

        NextPlatformButton();
        instagramOppening = false;
        if(instagramSkinItem != null) {
            if(!instagramSkinItem.SkinObject.Opened) {
                yield return new WaitForSeconds(0.1f);
                SkinCollection.Instance.OpenSkinItem(instagramSkinItem);
                UIScreenController.Instance.OpenCongrats();
            }
        }

    }
}
