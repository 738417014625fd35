/*
 * Runs the in-game HUD. On show it picks the dpad matching the chosen controller and starts a
 * cycle that slides the screenshot button in and back out. Pressing that button flags the round as
 * having a screenshot and resets the button. It then runs a coroutine that moves the leaderboard
 * and stats panels aside, hides the controls, waits for the capture, restores the layout and shows
 * the result in a preview image.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameScreen : UIScreen
{
	public RectTransform container;
	public Character PlayerCharacter;
	public Button takeScreenshot;
	public Animator screenshotAnim;
	public RectTransform screenshotHolderRect;
	public RawImage screenshotImage;

	public GameObject dpadLeft;
	public GameObject dpadRight;
	public GameObject dpadDynamic;

	GameObject selectedController;

	public RectTransform leaderboardRect;
	public RectTransform playerStatsRect;
	public CanvasGroup controlPanelGroup;

	RectTransform ssButtonRect;
	Vector2 startingPos;
	Vector2 endPos;
	Coroutine buttonMove;

	public GameObject boostButton;

	WaitForEndOfFrame wfef = new WaitForEndOfFrame();
	WaitForSeconds wf5s = new WaitForSeconds(5f);
	WaitForSeconds wf1s = new WaitForSeconds(1f);

	void Awake()
	{
		// Setting screenshotTaken makes the dead screen open the screenshot screen later instead
		// of the menu. The listener reads ssButtonRect and startingPos, which are assigned just
		// below in the same Awake.
		takeScreenshot.onClick.AddListener(() =>
		{
			AnalyticManager.SendEvent("UI_Button_GameScreen_Screenshot");
			AnalyticManager.LogUI_ButtonEvent("GameScreen", "Screenshot", null);
			StartCoroutine(TakeScreenshot());
			GameManager.Instance.screenshotTaken = true;
			ssButtonRect.anchoredPosition = startingPos;
		});

		ssButtonRect = takeScreenshot.transform as RectTransform;
		startingPos = ssButtonRect.anchoredPosition;
		endPos = new Vector2(0, startingPos.y);

		// The holder is four fifths of the canvas height wide, using integer division: a height of
		// 1920 gives 384 * 4 = 1536.
		int width = (int)Values.Instance.uiCanvasRect.sizeDelta.y / 5 * 4;
		screenshotHolderRect.sizeDelta = new Vector2(width, Values.Instance.uiCanvasRect.sizeDelta.y);
	}

	public override void HideScreen()
	{
		selectedController.SetActive(false);
	}

	public override void ShowScreen()
	{
		base.ShowScreen();

		ssButtonRect.anchoredPosition = startingPos;
		// Normalized time 1 jumps the screenshot animation to its final frame rather than playing
		// it.
		screenshotAnim.Play("TakeScreenshot", 0, 1);
		takeScreenshot.enabled = true;

		switch (GameManager.Instance.SelectedController)
		{
			case ControllerType.Right:
				selectedController = dpadRight;
				break;
			case ControllerType.Dynamic:
				selectedController = dpadDynamic;
				break;
			case ControllerType.Left:
				selectedController = dpadLeft;
				break;
			default:
				Debug.Log("Use left dpad as default");
				selectedController = dpadLeft;
				break;
		}

		selectedController.SetActive(true);

		// After 5 s the button slides in over 0.3 s, stays 5 s, then slides back. A cycle left from
		// an earlier show is stopped first.
		if (buttonMove != null)
		{
			StopCoroutine(buttonMove);
		}
		buttonMove = StartCoroutine(WaitForButtonMove(endPos, .3f));
	}

	IEnumerator WaitForButtonMove(Vector2 end, float seconds)
	{
		yield return wf5s;
		yield return StartCoroutine(MoveOverSeconds(startingPos, end, seconds));
		yield return wf5s;
		yield return StartCoroutine(MoveOverSeconds(end, startingPos, seconds));
	}

	IEnumerator MoveOverSeconds(Vector2 start, Vector2 end, float seconds)
	{
		float elapsedTime = 0;
		// Steps once per frame. The loop can end with t just under 1, so the final assignment
		// snaps the button exactly to end.
		while (elapsedTime <= seconds)
		{
			ssButtonRect.anchoredPosition = Vector2.Lerp(start, end, elapsedTime / seconds);
			elapsedTime += Time.deltaTime;
			yield return wfef;
		}
		ssButtonRect.anchoredPosition = end;
	}

	IEnumerator TakeScreenshot()
	{
		// Half the width left beside the holder: a 2700-wide canvas with a 1200-wide holder gives
		// 750, and the two panels shift by that much in opposite directions.
		int gap = (int)(Values.Instance.uiCanvasRect.sizeDelta.x - screenshotHolderRect.sizeDelta.x) / 2;

		leaderboardRect.anchoredPosition = new Vector2(-gap, 0);
		playerStatsRect.anchoredPosition = new Vector2(gap, 0);
		leaderboardRect.localScale = playerStatsRect.localScale = leaderboardRect.localScale = Vector3.one * 0.95f;

		controlPanelGroup.alpha = 0;
		takeScreenshot.enabled = false;
		takeScreenshot.gameObject.SetActive(false);

		// The layout changes above are in place before this capture starts, and they are undone
		// only after it finishes.
		yield return StartCoroutine(CaptureScreenshot.instance.TakeScreenshotWithLogoCoroutine());

		leaderboardRect.anchoredPosition = new Vector2(0, 0);
		playerStatsRect.anchoredPosition = new Vector2(0, 0);
		controlPanelGroup.alpha = 1;
		leaderboardRect.localScale = playerStatsRect.localScale = leaderboardRect.localScale = Vector3.one;

		takeScreenshot.gameObject.SetActive(true);
		screenshotAnim.Play("TakeScreenshot", 0, 0);
		screenshotImage.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
		// The button ignores clicks for a second after the preview appears, so a second capture
		// cannot start at once.
		yield return wf1s;
		takeScreenshot.enabled = true;
	}
}
