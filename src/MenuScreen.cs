using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Firebase.Analytics;
using System.Collections;

public class MenuScreen : UIScreen
{
	public CanvasGroup canvasGroup;

	public Transform topPanel;
	public Transform middlePanel;
	public Transform bottomPanel;
	public Transform edgesPanel;

	public TMP_InputField nameInput;

	public Button leaderboardButton;
	public Button settingsButton;
	public Button skinsButton;
	public Button tutorialButton;
	public Button shareButton;

	public Image skinsHeadImage;
	public Image skinsTailImage;
	public Image skinsNewFlag;

	public Sprite shareIOSSprite;

	public TextMeshProUGUI bestScoreText;
	public TextMeshProUGUI bestKillText;
	public TextMeshProUGUI bestSurviveTime;

	public TextMeshProUGUI lastScoreText;
	public TextMeshProUGUI lastKillText;
	public TextMeshProUGUI lastSurviveTime;

	public ModeSelector modeSelector;

	public Transform notSoDirty;
	public Transform notDirty;

	void Awake()
	{
#if !UNITY_EDITOR && UNITY_IOS
			shareButton.GetComponent<Image>().sprite = shareIOSSprite;
#endif
	}

	void Start()
	{
		skinsButton.onClick.AddListener(OpenSkinsScreen);
		tutorialButton.onClick.AddListener(OpenTutorial);
		settingsButton.onClick.AddListener(OpenSettingsScreen);
		leaderboardButton.onClick.AddListener(ShowLeaderboard);
		shareButton.onClick.AddListener(ShareGame);

		float scale = Values.Instance.CanvasScale;
		topPanel.localScale *= scale;

		scale -= .15f;
		middlePanel.localScale = new Vector3(scale, scale, scale);

		if (SkinCollection.Instance.isNewSkinAdded && !SkinCollection.Instance.SkinsScreenOpenedAfterSkinUpdate)
		{
			skinsNewFlag.enabled = true;
		}
		else
		{
			skinsNewFlag.enabled = false;
		}
	}

	public void Handle_PlayButtonClick(int modIndex)
	{
		// Classic mode
		if (modIndex == 0)
		{
			Values.Instance.PlayerName = nameInput.text;

			AnalyticManager.SendEvent(AnalyticManager.MainMenuPlayClassic);
			AnalyticManager.LogUI_ButtonEvent("MainMenu", "PlayClassic", null);

			if (TutorialScreen.TutorialShowed)
			{
				string skinName = SkinStoreManager.Instance.SkinStore.skinObjects[SkinCollection.Instance.SelectedSkinIndex].name;
				AnalyticManager.SendEvent("UI_Button_MainMenu_Play_" + skinName);
				AnalyticManager.LogUI_ButtonEvent("MainMenu", "Play", new AnalyticExtra("SkinName", skinName));

				if (!AdManager.Instance.CanShowRewardedAd())
				{
					GameManager.Instance.StartGame(-1);
				}
				else
				{
					UIScreenController.Instance.OpenStartOffer();
				}
			}
			else
			{
				TutorialScreen.from = TutorialScreen.FROM_WHERE.PLAY_PRESSED;
				UIScreenController.Instance.OpenTutorial();
			}
		}
	}


	public override void ShowScreen()
	{
		base.ShowScreen();

		SkinSprites skinSprites = SkinCollection.Instance.GetSkinItem(SkinCollection.Instance.SelectedItemIndex).SkinObject.skinSprites;
		skinsHeadImage.sprite = skinSprites.headSprite;
		skinsTailImage.sprite = skinSprites.tailSprite;

		if (UIScreenController.Instance.PreviousScreenType == UIScreenType.Screenshot ||
			UIScreenController.Instance.PreviousScreenType == UIScreenType.Dead)
		{
			if (RatePopup.instance.CanShowRate(ScoreManager.LastSurviveTime))
			{
				RatePopup.instance.ShowPopup();
			}
			else if (AdManager.Instance.CanShowInterstitialAd(ScoreManager.LastSurviveTime))
			{
				StartCoroutine(WaitForAd());
				DataManager.InterstitialAdCount += 1;
				AnalyticManager.SetInterstitialFirebaseAnalyticUserProperty(DataManager.InterstitialAdCount);
				AdManager.Instance.ShowInterstitialAd();
			}
		}

		nameInput.text = Values.Instance.PlayerName;

		bestScoreText.text = ScoreManager.BestScore.ToString();
		bestKillText.text = ScoreManager.BestKill.ToString();
		bestSurviveTime.text = ((int)ScoreManager.BestSurviveTime).ToString();

		lastScoreText.text = ScoreManager.LastScore.ToString();
		lastKillText.text = ScoreManager.LastKill.ToString();
		lastSurviveTime.text = ((int)ScoreManager.LastSurviveTime).ToString();
	}

	public override void HideScreen()
	{
		Values.Instance.PlayerName = nameInput.text;
	}

	void OpenTutorial()
	{
		AnalyticManager.SendEvent(AnalyticManager.MainMenuTutorialClassic);
		AnalyticManager.LogUI_ButtonEvent("MainMenu", "TutorialClassic", null);
		TutorialScreen.from = TutorialScreen.FROM_WHERE.HOW_TO_PLAY_PRESSED;
		UIScreenController.Instance.OpenTutorial();
	}

	void OpenSkinsScreen()
	{
		AnalyticManager.SendEvent(AnalyticManager.MainMenuSkins);
		AnalyticManager.LogUI_ButtonEvent("MainMenu", "Skins", null);
		UIScreenController.Instance.OpenSkins();
	}

	void OpenSettingsScreen()
	{
		AnalyticManager.SendEvent(AnalyticManager.MainMenuControl);
		AnalyticManager.LogUI_ButtonEvent("MainMenu", "Control", null);
		UIScreenController.Instance.OpenSettings();
	}

	void ShowLeaderboard()
	{
		AnalyticManager.SendEvent(AnalyticManager.MainMenuLeaderboard);
		AnalyticManager.LogUI_ButtonEvent("MainMenu", "Leaderboard", null);
		SocialPlatformsManager.instance.ShowLeaderboard();
	}

	public void ShareGame()
	{
		AnalyticManager.SendEvent(AnalyticManager.MainMenuShareGame);
		AnalyticManager.LogUI_ButtonEvent("MainMenu", "ShareGameLink", null);
		UM_ShareUtility.ShareMedia("Share...", "Best snake game on the market! Join #snixio " + Utils.StorePageURL);
	}

	IEnumerator WaitForAd()
	{
		canvasGroup.interactable = false;
		yield return new WaitForSecondsRealtime(3f);
		canvasGroup.interactable = true;
	}
}
