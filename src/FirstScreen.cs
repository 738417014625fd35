/*
 * Sends the play button to the tutorial screen, first marking that the tutorial was opened by
 * pressing play.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstScreen : UIScreen
{
	public Button playButton;

	void Start()
	{
		playButton.onClick.AddListener(Handle_PlayButtonClick);
	}

	void Handle_PlayButtonClick()
	{
		TutorialScreen.from = TutorialScreen.FROM_WHERE.PLAY_PRESSED;
		UIScreenController.Instance.OpenTutorial();
	}
}
