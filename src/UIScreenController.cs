/*
 * Keeps a single instance that switches screens by deactivating the open screen GameObject and
 * activating the new one, while recording the current and previous screen types. Because UIScreen
 * reacts to enable and disable, each switch runs the old screen's HideScreen before the new
 * screen's ShowScreen. At start it opens the menu for returning players and the first screen
 * otherwise.
 */
using UnityEngine;

public class UIScreenController : MonoBehaviour
{
    static UIScreenController instance;

    UIScreenType previousScreenType;
    UIScreenType currentScreenType;

    GameObject openedScreen;

    public FirstScreen firstScreen;
    public MenuScreen menuScreen;
    public SettingsScreen settingsScreen;
    public StartOfferScreen startOfferScreen;
    public GameScreen gameScreen;
    public ShareScreenshotScreen screenshotScreen;
    public DeadScreen deadScreen;
    public ReviveScreen reviveScreen;
    public SkinsScreen skinsScreen;
    public CongratsScreen congratsScreen;
    public TutorialScreen tutorialScreen;

    public GameObject connectionLostScreen;


    /// <summary>
    /// The first instance becomes the shared one; any later one destroys its own GameObject.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // A best survive time above zero opens the menu; otherwise the first screen opens.
        if(ScoreManager.BestSurviveTime > 0)
        {
            OpenMenu();
        }
        else
        {
            OpenFirst();
        }
    }

    public static UIScreenController Instance
    {
        get
        {
            return instance;
        }
    }

    public UIScreenType PreviousScreenType
    {
        get
        {
            return previousScreenType;
        }
    }

    public UIScreenType CurrentScreenType
    {
        get
        {
            return currentScreenType;
        }
    }

    /// <summary>
    /// Previous is taken before current is overwritten, so PreviousScreenType always holds the
    /// screen shown just before. A null screenObject hides the open screen and leaves none open.
    /// </summary>
    public void ChangeCanvas(UIScreenType type, GameObject screenObject)
    {
        previousScreenType = currentScreenType;

        currentScreenType = type;

        if (openedScreen != null)
        {
            openedScreen.SetActive(false);
        }

        if (screenObject != null)
        {
            screenObject.SetActive(true);
        }

        openedScreen = screenObject;
    }

    public void OpenDead()
    {
        ChangeCanvas(UIScreenType.Dead, deadScreen.gameObject);
    }

    public void OpenRevive()
    {
        ChangeCanvas(UIScreenType.Revive, reviveScreen.gameObject);
    }

    public void OpenMenu()
    {
        // Restores normal time scale so the menu runs at full speed whatever timeScale was set
        // before.
        Time.timeScale = 1;
        ChangeCanvas(UIScreenType.Menu, menuScreen.gameObject);
    }

    public void OpenFirst()
    {
        ChangeCanvas(UIScreenType.First, firstScreen.gameObject);
    }

    public void OpenGame()
    {
        ChangeCanvas(UIScreenType.Game, gameScreen.gameObject);
    }

    public void OpenStartOffer()
    {
        ChangeCanvas(UIScreenType.StartOffer, startOfferScreen.gameObject);
    }

    public void OpenScreenshot()
    {
        ChangeCanvas(UIScreenType.Screenshot, screenshotScreen.gameObject);
    }

    public void OpenSkins()
    {
        ChangeCanvas(UIScreenType.Skins, skinsScreen.gameObject);
    }

    public void OpenSettings()
    {
        ChangeCanvas(UIScreenType.Settings, settingsScreen.gameObject);
    }

    public void OpenCongrats()
    {
        ChangeCanvas(UIScreenType.Congrats, congratsScreen.gameObject);
    }

    public void OpenTutorial()
    {
        ChangeCanvas(UIScreenType.Tutorial, tutorialScreen.gameObject);
    }
}
