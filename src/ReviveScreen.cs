/*
 * Runs the revive offer after the player dies. Each show raises a per-session show number used in
 * analytics event names and starts a countdown that sends the player to the dead screen when it
 * runs out. Watching an ad stops the countdown and waits for the rewarded-ad result. That result
 * arrives through a static event the screen is subscribed to only while enabled; a finished ad
 * revives, and any other result goes to the dead screen. Closing goes straight to the dead screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

public class ReviveScreen : UIScreen
{
	public Animator PanelAnim;

	public Button WatchButton;
	public Button CloseButton;

	public CanvasGroup WatchButtonRenderer;

	public TextMeshProUGUI CloseButtonText;
	public TextMeshProUGUI WaitText;
	public GameObject OfferExpiredText;

	float m_WaitTime;
	Coroutine dismissRoutine;

	const string CLOSE_OFFER_TEXT = "No, thanks";
	const string CLOSE_EXPIRED_TEXT = "Close";

	WaitForSeconds wfs = new WaitForSeconds(1.0f);
	WaitForEndOfFrame wfef = new WaitForEndOfFrame();

	/// <summary>
	/// Last seen session number and the shows within it; the counter restarts when the session
	/// changes.
	/// </summary>
	int session = 0;
	int showPopupCounter = 0;

	/// <summary>
	/// One shared extra object whose value is overwritten with the show count before each log.
	/// </summary>
	AnalyticExtra extra = new AnalyticExtra("ShowCount", "0");

	private void Awake()
	{
		WatchButton.onClick.AddListener(() =>
		{
			AnalyticManager.SendEvent("UI_Button_RevivePopup_Watch");
			AnalyticManager.LogUI_ButtonEvent("RevivePopup", "Watch", null);

			AnalyticManager.SendEvent(string.Format("UI_Button_RevivePopup{0}_Watch", showPopupCounter));
			extra.value = showPopupCounter.ToString();
			AnalyticManager.LogUI_ButtonEvent("RevivePopup", "Watch", extra);

			AnalyticManager.SendEvent("GD_Player_Revive_Kills", GameManager.Instance.Player.killCount);
			AnalyticManager.LogGD_PlayerEvent("Revive", "Kills", GameManager.Instance.Player.killCount);
			AnalyticManager.SendEvent("GD_Player_Revive_TailLength", GameManager.Instance.Player.TailLength);
			AnalyticManager.LogGD_PlayerEvent("Revive", "TailLength", GameManager.Instance.Player.TailLength);
			AnalyticManager.SendEvent("GD_Player_Revive_Score", GameManager.Instance.Player.Score);
			AnalyticManager.LogGD_PlayerEvent("Revive", "Score", GameManager.Instance.Player.Score);
			AnalyticManager.SendEvent("GD_Player_Revive_SurvivalTime", GameManager.Instance.GameLength);
			AnalyticManager.LogGD_PlayerEvent("Revive", "SurvivalTime", GameManager.Instance.GameLength);

			// If no rewarded ad is loaded, StartGame(-1) is called directly, without an ad.
			if (AdManager.Instance.IsRewardedAdLoaded())
			{
				DataManager.RewardedAdCount += 1;
				AnalyticManager.SetRewardedFirebaseAnalyticUserProperty(DataManager.RewardedAdCount);
				// The offer no longer runs out while the ad plays; its result ends the screen.
				StopCoroutine(dismissRoutine);
				AdManager.Instance.ShowRewardedAd(AdManager.RewardedAdFrom.Revive);
			}
			else
			{
				GameManager.Instance.StartGame(-1);
			}
		});

		CloseButton.onClick.AddListener(() =>
		{
			AnalyticManager.SendEvent("UI_Button_RevivePopup_Close");
			AnalyticManager.LogUI_ButtonEvent("RevivePopup", CLOSE_EXPIRED_TEXT, null);

			AnalyticManager.SendEvent(string.Format("UI_Button_RevivePopup{0}_Close", showPopupCounter));
			extra.value = showPopupCounter.ToString();
			AnalyticManager.LogUI_ButtonEvent("RevivePopup", CLOSE_EXPIRED_TEXT, extra);

			GameManager.Instance.ShowDeadScreen(0);
		});
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Subscribed only while enabled, so ad results that arrive while the screen is disabled
		// are not handled here.
		AdManager.OnRewardedAdResult += AdManager_OnRewardedAdResult;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		AdManager.OnRewardedAdResult -= AdManager_OnRewardedAdResult;
	}

	public override void ShowScreen()
	{
		base.ShowScreen();

		// The first show in a new session resets the count, so the increment below makes it 1;
		// event names then read UI_Popup_Revive1, UI_Popup_Revive2 and so on.
		if (session != Utils.instance.SessionCount)
		{
			session = Utils.instance.SessionCount;
			showPopupCounter = 0;
		}

		showPopupCounter++;

		AnalyticManager.SendEvent("UI_Popup_Revive");
		AnalyticManager.LogUI_PopupEvent("Revive", string.Empty);

		AnalyticManager.SendEvent(string.Format("UI_Popup_Revive{0}", showPopupCounter));
		AnalyticManager.LogUI_PopupEvent("Revive", showPopupCounter.ToString());

		CloseButtonText.text = CLOSE_OFFER_TEXT;
		WatchButtonRenderer.interactable = true;
		WatchButtonRenderer.alpha = 1;

		WaitText.gameObject.SetActive(true);
		WatchButton.gameObject.SetActive(true);
		OfferExpiredText.SetActive(false);
		PanelAnim.Play("Show", 0, 0);

		// Stored so the watch handler can stop this countdown.
		dismissRoutine = StartCoroutine(WaitForDismiss());
	}

	void AdManager_OnRewardedAdResult(AdManager.RewardedAdFrom from, FyberPlugin.AdStatus status, AdManager.RewardedVideoResult result)
	{
		// Results from ads opened elsewhere are ignored. Only CLOSE_FINISHED revives and counts
		// toward TotalReviveCount; every other result ends the run on the dead screen.
		if (from == AdManager.RewardedAdFrom.Revive)
		{
			if (result == AdManager.RewardedVideoResult.CLOSE_FINISHED)
			{
				AnalyticManager.SendEvent("AD_Revive");
				AnalyticManager.LogUI_PopupEvent("AD_Revive", string.Empty);

				AnalyticManager.SendEvent(string.Format("AD_Revive{0}", showPopupCounter));
				AnalyticManager.LogUI_PopupEvent("AD_Revive", showPopupCounter.ToString());

				GameManager.Instance.StartGameFromRevive();
				DataManager.TotalReviveCount += 1;
			}
			else
			{
				GameManager.Instance.ShowDeadScreen(0);
			}
		}
	}

	IEnumerator WaitForDismiss()
	{
		m_WaitTime = Values.Instance.ReviveDuration;

		// Counts down in whole seconds from ReviveDuration: 5 shows 5, 4, 3, 2, 1 and expires
		// about five seconds later, while 2.5 shows 2.5, 1.5, 0.5. A duration of 0 or less expires
		// at once, inside the StartCoroutine call in ShowScreen.
		while (m_WaitTime > 0)
		{
			WaitText.text = string.Format("tap in {0} seconds", m_WaitTime.ToString());
			yield return wfs;
			m_WaitTime -= 1;
		}

		AnalyticManager.SendEvent("UI_Button_RevivePopup_Expired");
		AnalyticManager.LogUI_ButtonEvent("RevivePopup", "Expired", null);

		AnalyticManager.SendEvent(string.Format("UI_Button_RevivePopup{0}_Expired", showPopupCounter));
		extra.value = showPopupCounter.ToString();
		AnalyticManager.LogUI_ButtonEvent("RevivePopup", "Expired", extra);

		GameManager.Instance.ShowDeadScreen(0);
	}
}
