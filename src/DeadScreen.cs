/*
 * Shows the end-of-round results. SetValues fills the stat texts and builds a length ruler around
 * the score, with a marker for the best length. ShowScreen starts a coroutine that plays the death
 * animation forward, raises a flag on a new best, then plays the animation back and leaves. The
 * panel button can end this early once the first second has passed. Either way, CloseScreen picks
 * the next screen based on new skin items and on whether a screenshot was taken in the round.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

public class DeadScreen : UIScreen
{
	public Animator dieAnim;
	public Transform animationPanel;

	public TextMeshProUGUI survivalText;
	public TextMeshProUGUI killText;
	public TextMeshProUGUI lengthText;

	public TextMeshProUGUI[] rulerTexts;
	public RectTransform bestOnRulerRect;
	public TextMeshProUGUI bestOnRulerText;

	public GameObject bestOnTop;
	public TextMeshProUGUI bestOnTopText;

	public Image snakeHead;
	public Image snakeTail;
	public Animator flagImage;

	private bool isBest = false;
	private bool canClose = false;

	public Button panel;

	WaitForSeconds waitFor1Sec = new WaitForSeconds(1.0f);
	WaitForSeconds waitFor3Sec = new WaitForSeconds(3.0f);
	WaitForSeconds waitForHalfSec = new WaitForSeconds(0.5f);

	Coroutine dieAnimCoroutine;

	void Start()
	{
		panel.onClick.AddListener(Handle_CloseButton);
		animationPanel.localScale *= Values.Instance.CanvasScale;
	}

	public override void ShowScreen()
	{
		base.ShowScreen();
		

		FollowingCamera.Instance.TargetSize = Values.Instance.InitialCameraSize;
		flagImage.gameObject.SetActive(false);

		dieAnimCoroutine = StartCoroutine(PlayDieAnim());
	}

	public override void HideScreen()
	{
		base.HideScreen();
		GameManager.Instance.Player.transform.localPosition = Vector2.zero;
	}

	public void SetValues(int score, int survivalTime, int kill, int length, int best)
	{
		survivalText.text = string.Format("{0} sec", survivalTime);
		// Plural for zero and for more than one: 0 gives "0 kills", 1 gives "1 kill", 2 gives "2
		// kills".
		killText.text = string.Format("{0} kill{1}", kill, kill > 1 || kill == 0 ? "s" : string.Empty);
		lengthText.text = string.Format("{0} m", length);

		// A tie counts as a new best; PlayDieAnim reads this after its first second to decide
		// whether to show the flag.
		isBest = best <= score;

		bestOnRulerRect.gameObject.SetActive(false);
		snakeHead.sprite = GameManager.Instance.Player.SkinObject.skinSprites.headSprite;
		snakeTail.sprite = GameManager.Instance.Player.SkinObject.skinSprites.tailSprite;

		float spacing = Mathf.Abs(rulerTexts[0].rectTransform.anchoredPosition.y - rulerTexts[1].rectTransform.anchoredPosition.y);
		float minBestSpacing = spacing / 5f;

		// Integer division: a score of 300 with four ruler texts gives step 100, so the labels
		// read 400, 300, 200, 100 from index 0 down. A score below the text count minus one gives
		// step 0; then no range below can match, so the marker stays hidden and nothing divides by
		// zero.
		int step = score / (rulerTexts.Length - 1);

		int currentLength = score + step;
		rulerTexts[0].text = string.Format("{0} m", currentLength);

		for (int i = 1; i < rulerTexts.Length; i++)
		{
			currentLength = score + step * (1 - i);
			rulerTexts[i].text = string.Format("{0} m", currentLength);

			// Only indices from 1 are tested, so a best at or above score plus step gets no
			// marker.
			if (best < (currentLength + step) && best >= currentLength)
			{
				Vector2 tempAnchor = bestOnRulerRect.anchoredPosition;

				float d = 0;
				if (best != currentLength)
				{
					// The offset is the best's share of the step, kept between a fifth and four
					// fifths of the spacing. Best 350 on the 300 label with step 100 gives half
					// the spacing. Best 310 would give a tenth and is raised to a fifth. An exact
					// match stays at 0.
					d = spacing * (best - currentLength) / step;
					if (d < minBestSpacing)
					{
						d = minBestSpacing;
					}
					else if (d > minBestSpacing * 4)
					{
						d = minBestSpacing * 4;
					}
				}

				tempAnchor.y = rulerTexts[i].rectTransform.anchoredPosition.y + d;
				bestOnRulerRect.anchoredPosition = tempAnchor;

				bestOnRulerText.text = string.Format("{0} m", best);
				bestOnRulerRect.gameObject.SetActive(true);
			}
		}

		// The top label appears only when the best is off the ruler and above the score.
		bestOnTop.SetActive(!bestOnRulerRect.gameObject.activeSelf && !isBest);
		bestOnTopText.text = string.Format("{0} m", best);
	}

	IEnumerator PlayDieAnim()
	{
		// Timeline: 1 s forward, then closing is allowed, a 3 s hold, reverse from normalized time
		// 1, and hiding after 0.5 s, about 4.5 s in all.
		canClose = false;
		dieAnim.gameObject.SetActive(true);
		dieAnim.SetFloat("PlayDirection", 1.0f);
		dieAnim.Play("Play", -1, 0);

		yield return waitFor1Sec;

		if (isBest)
		{
			flagImage.gameObject.SetActive(true);
			flagImage.Play("Play", -1, 0);
		}

		canClose = true;
		yield return waitFor3Sec;

		dieAnim.SetFloat("PlayDirection", -1.0f);
		dieAnim.Play("Play", -1, 1.0f);

		yield return waitForHalfSec;
		dieAnim.gameObject.SetActive(false);

		CloseScreen();
	}

	void Handle_CloseButton()
	{
		// Taps in the first second are ignored; stopping the coroutine keeps it from calling
		// CloseScreen a second time.
		if (canClose)
		{
			if (dieAnimCoroutine != null)
			{
				StopCoroutine(dieAnimCoroutine);
				dieAnimCoroutine = null;
			}
			CloseScreen();
		}
	}

	void CloseScreen()
	{
		// This check runs before the count is read, because IndexList drives the choice below.
		SkinCollection.Instance.CheckItems(false);

		if (SkinCollection.Instance.IndexList.Count > 0)
		{
			UIScreenController.Instance.OpenCongrats();
		}
		else if (!GameManager.Instance.screenshotTaken)
		{
			UIScreenController.Instance.OpenMenu();
		}
		else
		{
			UIScreenController.Instance.OpenScreenshot();
		}
	}
}
