/*
 * Shows in-game notifications one at a time from a first-in, first-out queue, in three layouts: a
 * single line, two lines, or two lines with two character sprites and a smash or crash icon. Every
 * Add method enqueues a typed data object and calls Show, which starts the WaitForNewMessage
 * coroutine only when none is running. That coroutine drains the queue, keeps each message up for
 * a fixed wait, and plays the hide animation after the last one. The static instance holds the
 * first Notifier to wake, and later copies destroy their GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Show notification 
/// </summary>
public class Notifier : MonoBehaviour
{
    public Animator animator;
    public GameObject singleMessage;
    public TextMeshProUGUI singleMessageText;
    public GameObject multipleMessage;
    public TextMeshProUGUI firstMessageText;
    public Text secondMessageText;
    public GameObject actionArea;
    public Image actionImage;
    public Image firstSkinImage;
    public Image secondSkinImage;
    public Sprite smashSprite;
    public Sprite crashSprite;
    /// <summary>
    /// The name is wrapped in quotes and an unquoted rich-text color tag, which the legacy Text
    /// field that shows it renders red.
    /// </summary>
    string characterNameTemplate = "\"<color=red>{0}</color>\"";
    string killMessageTemplate = "You won +{0} points for killing '{1}'!";

    bool showing;
    WaitForSeconds wfs;
    Queue<NotificationData> messages = new Queue<NotificationData>();

    public static Notifier instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        showing = false;
        // The wait is built once from Values.Instance.NotifierWaitTime, so a later change to that
        // value does not affect this notifier.
        wfs = new WaitForSeconds(Values.Instance.NotifierWaitTime);
    }

    /// <summary>
    /// Reset queue
    /// </summary>
    private void OnDisable()
    {
        // Clearing the queue and the showing flag lets the next AddMessage start a fresh
        // coroutine. Normalized time 1 puts the Hide state at its last frame, so the notification
        // looks hidden at once.
        messages.Clear();
        showing = false;
        animator.Play("Hide", 0, 1);
    }

    /// <summary>
    /// Show single notification 
    /// </summary>
    public void AddMessage(string message)
    {
        messages.Enqueue(new NotificationData(NotificationType.Single, message));
        Show();
    }

    private void AddMessage(NotificationData data)
    {
        messages.Enqueue(data);
        Show();
    }

    /// <summary>
    /// Show multiple notification
    /// </summary>
    public void AddMultipleMessage(string fMessage, string sMessage)
    {
        AddMessage(new MultipleNotificationData(NotificationType.Multiple, fMessage, sMessage));
    }

    /// <summary>
    /// Show smash notification
    /// </summary>
    public void AddSmashMessage(string characterName, string message, Sprite dead, Sprite killer)
    {
        // The character name is wrapped by characterNameTemplate and stored as the second line.
        // The dead and killer sprites become the first and second skin images.
        AddMessage(new ActionNotificationData(NotificationType.Smash, message, string.Format(characterNameTemplate, characterName), dead, killer));
    }

    /// <summary>
    /// Show crash notification
    /// </summary>
    public void AddCrashMessage(string characterName, string message, Sprite dead, Sprite killer)
    {
        AddMessage(new ActionNotificationData(NotificationType.Crash, message, string.Format(characterNameTemplate, characterName), dead, killer));
    }

    /// <summary>
    /// Prepare notification
    /// </summary>
    private void Show()
    {
        // Messages added while the coroutine runs are not lost, because its loop dequeues them on
        // the next pass.
        if (!showing)
        {
            StartCoroutine(WaitForNewMessage());
        }
    }

    /// <summary>
    /// Test for queue message 
    /// </summary>
    IEnumerator WaitForNewMessage()
    {
        showing = true;
        // The first message is shown before StartCoroutine returns, because a coroutine runs
        // immediately up to its first yield. If three messages are queued together, each is shown
        // for one wait in order, and Hide plays after the third wait.
        while (messages.Count > 0)
        {
            NotificationData data = messages.Dequeue();
            if (data.type == NotificationType.Single)
            {
                actionArea.SetActive(false);
                multipleMessage.SetActive(false);
                singleMessage.SetActive(true);
                singleMessageText.text = data.message;
            }
            else
            {
                multipleMessage.SetActive(true);
                singleMessage.SetActive(false);

                if (data.type == NotificationType.Multiple)
                {
                    actionArea.SetActive(false);
                    firstMessageText.text = data.message;
                    // These casts depend on the type field matching the object's class. That holds
                    // because only AddMultipleMessage creates Multiple data, and only the smash
                    // and crash methods create action data.
                    secondMessageText.text = ((MultipleNotificationData)data).secondMessage;
                }
                else
                {
                    actionArea.SetActive(true);
                    // Crash selects crashSprite. Smash is the only other type that reaches this
                    // branch, and it selects smashSprite.
                    actionImage.sprite = data.type == NotificationType.Crash ? crashSprite : smashSprite;
                    firstMessageText.text = data.message;
                    secondMessageText.text = ((ActionNotificationData)data).secondMessage;
                    firstSkinImage.sprite = ((ActionNotificationData)data).firstCharSprite;
                    secondSkinImage.sprite = ((ActionNotificationData)data).secondCharSprite;
                }
            }
            // Starting at normalized time 0 replays the show animation from the beginning for each
            // message, even while the previous message is still on screen.
            animator.Play("Show", 0, 0);
            yield return wfs;
        }

        animator.Play("Hide", 0, 0);
        showing = false;
    }


    public enum NotificationType
    {
        Single, Multiple, Smash, Crash
    }

    private class NotificationData
    {
        public NotificationType type;
        public string message = string.Empty;
        public NotificationData(NotificationType type, string message)
        {
            this.type = type;
            this.message = message;
        }
    }

    private class MultipleNotificationData : NotificationData
    {
        public string secondMessage;

        public MultipleNotificationData(NotificationType type, string message, string secondMessage) : base(type, message)
        {
            this.secondMessage = secondMessage;
        }
    }

    private class ActionNotificationData : MultipleNotificationData
    {
        public Sprite firstCharSprite;
        public Sprite secondCharSprite;

        public ActionNotificationData(NotificationType type, string message, string secondMessage, Sprite firstCharSprite, Sprite secondCharSprite) : base(type, message, secondMessage)
        {
            this.firstCharSprite = firstCharSprite;
            this.secondCharSprite = secondCharSprite;
        }
    }
}
