/*
 * A scene singleton that holds tuning values set in the Unity inspector and exposes them through
 * read-only properties: UI timings, grid and danger-zone sizes, character size, width and speed
 * settings, collectible counts and AI behaviour. A few AI values are also writable at runtime. On
 * Awake it registers itself as the shared instance and loads a nickname list from a text resource.
 * On Start it computes the canvas scale. Other code reads everything through Values.Instance,
 * which is null until Awake has run, and CanvasScale stays zero until Start.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class Values : MonoBehaviour {
    public string[] names;
    private static Values instance;
    [SerializeField]
    private float initialCameraSize;

    public static Values Instance { get { return instance; } }

    /// <summary>
    /// Must be assigned in the inspector together with uiCanvasRect, since Start reads both.
    /// </summary>
    [Header("UI Settings")]
    public CanvasScaler CanvasScaler;
    public RectTransform uiCanvasRect;

    private float canvasScale;
    [SerializeField]
    private float notifierWaitTime;
    [SerializeField]
    private int reviveDuration;
    [SerializeField]
    private int offerMinLength;
    [SerializeField]
    private int offerMaxLength;
    [SerializeField]
    private float gameOverTimeout;

    [Header("Grid Settings")]
    [SerializeField]
    private int areaSize;
    [SerializeField]
    private float warningSize;
    [SerializeField]
    private float dangerSize;
    [SerializeField]
    private float dangerZoneTimer;
    [Tooltip("Initial head size")]
    [SerializeField]
    private float characterInitialScale;
    [Tooltip("Max head size")]
    [SerializeField]
    private float characterMaxSize;
    [Tooltip("Reach max head size score")]
    [SerializeField]
    private int reachMaxSizeScore;
    [SerializeField]
    private int characterLength;
    [SerializeField]
    private float characterLengthForMaxWidth;
    [SerializeField]
    private float characterInitialWidth;
    [SerializeField]
    private float characterMaxWidth;
    [Tooltip("Distance between born position to head")]
    [SerializeField]
    private float characterBornRadiusToHead;
    [Tooltip("Distance between born position to tail")]
    [SerializeField]
    private float characterBornRadiusToTail;
    [SerializeField]
    private float playerBornRadius;

    [SerializeField]
    private float characterInitialSpeed;
    [SerializeField]
    private float characterMaxSpeed;
    [SerializeField]
    private int reachMaxSpeedScore;
    [SerializeField]
    private float characterMidSpeed;
    [SerializeField]
    private int reachMidSpeedScore;
    [SerializeField]
    private float characterCheckRadius;
    [SerializeField]
    private int aiHitBoxCount;
    [SerializeField]
    private int pointPerLength;
    [SerializeField]
    private float pointPerWidth;
    [SerializeField]
    private int generateCollectibleBatchSize;
    [SerializeField]
    private List<BestScoreDifficulty> difficultySettings;

    [Header("Collectible Settings")]
    [SerializeField]
    private int initialCollectibleCount;
    [SerializeField]
    private int minimumCollectibleCountInArea;
    [SerializeField]
    private int initialCollectibleScore;

    [Header("AI Settings")]
    [SerializeField]
    private float aiAvoidCollisionForce;
    [SerializeField]
    private int aiTotalUpdateFreq;
    [SerializeField]
    private int aiEvadeTime;
    [SerializeField]
    private int aiInitialTailLengthMin;
    [SerializeField]
    private int aiInitialTailLengthMax;
    [SerializeField]
    private int aiAutoStretchTailMin;
    [SerializeField]
    private int aiAutoStretchTailMax;

    [Header("Wanna Rate Popup Settings")]
    public RatePopupValues rate;

    [Header("Later Rate Settings")]
    public RatePopupValues laterRate;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Destroy is deferred to the end of the frame and no return follows, so a duplicate
            // still loads the names below before it is removed; instance keeps pointing at the
            // first one.
            Destroy(gameObject);
        }
        // Needs a TextAsset named nickNames in a Resources folder; Resources.Load yields null
        // otherwise, and reading .text on the next line would throw.
        TextAsset nickNamesAsset = Resources.Load<TextAsset>("nickNames");
        // Splits on both CR and LF with empty entries dropped, so Windows or Unix line endings and
        // blank lines all give one name per non-blank line; e.g. "a\r\n\r\nb" yields ["a", "b"].
        names = nickNamesAsset.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    private void Start()
    {
        // Ratio of the canvas rect's height to the scaler's reference height; e.g. a rect 1920
        // tall over a reference y of 1280 gives 1.5.
        canvasScale = uiCanvasRect.rect.height / CanvasScaler.referenceResolution.y;
    }

    /// <summary>
    /// Persisted in PlayerPrefs under the PlayerName key; until a value is set, it reads as the
    /// application's product name.
    /// </summary>
    public string PlayerName
    {
        get
        {
            return PlayerPrefs.GetString("PlayerName", Application.productName);
        }
        set
        {
            PlayerPrefs.SetString("PlayerName", value);
        }
    }

    /// <summary>
    /// Plain pass-throughs of inspector values; nothing here checks them, so ranges such as a
    /// minimum below its maximum depend on what is entered in the inspector.
    /// </summary>
    public float InitialCameraSize { get { return initialCameraSize; } }
    public float CanvasScale { get { return canvasScale; } }
    public float NotifierWaitTime { get { return notifierWaitTime; } }
    public int ReviveDuration { get { return reviveDuration; } }
    public int OfferMinLength { get { return offerMinLength; } }
    public int OfferMaxLength { get { return offerMaxLength; } }
    public float GameOverTimeout { get { return gameOverTimeout; } }

    public int AreaSize { get { return areaSize; } }
    public float WarningSize { get { return warningSize; } }
    public float DangerSize { get { return dangerSize; } }
    public float DangerZoneTimer { get { return dangerZoneTimer; } }

    public float CharacterInitialScale { get { return characterInitialScale; } }
    public float CharacterMaxSize { get { return characterMaxSize; } }
    public int ReachMaxSizeScore { get { return reachMaxSizeScore; } }
    public int CharacterLength { get { return characterLength; } }
    public float CharacterLengthForMaxWidth { get { return characterLengthForMaxWidth; } }
    public float CharacterInitialWidth { get { return characterInitialWidth; } }
    public float CharacterMaxWidth { get { return characterMaxWidth; } }
    public float CharacterBornRadiusToHead { get { return characterBornRadiusToHead; } }
    public float CharacterBornRadiusToTail { get { return characterBornRadiusToTail; } }
    public float PlayerBornRadius { get { return playerBornRadius; } }

    public float CharacterInitialSpeed { get { return characterInitialSpeed; } }
    public float CharacterMaxSpeed { get { return characterMaxSpeed; } }
    public int ReachMaxSpeedScore { get { return reachMaxSpeedScore; } }
    public float CharacterMidSpeed { get { return characterMidSpeed; } }
    public int ReachMidSpeedScore { get { return reachMidSpeedScore; } }
    public float CharacterCheckRadius { get { return characterCheckRadius; } }
    public int AIHitBoxCount { get { return aiHitBoxCount; } }
    public int PointPerLength { get { return pointPerLength; } }
    public float PointPerWidth { get { return pointPerWidth; } }
    public int GenerateCollectibleBatchSize { get { return generateCollectibleBatchSize; } }
    /// <summary>
    /// Returns the serialized list itself, not a copy, so a caller that adds or removes entries
    /// changes the settings every other reader sees.
    /// </summary>
    public List<BestScoreDifficulty> DifficultySettings { get { return difficultySettings; } }

    public int InitialCollectibleCount { get { return initialCollectibleCount; } }
    public int MinimumCollectibleCountInArea { get { return minimumCollectibleCountInArea; } }
    public int InitialCollectibleScore { get { return initialCollectibleScore; } }

    public float AIAvoidCollisionForce { get { return aiAvoidCollisionForce; } }
    /// <summary>
    /// These AI values have setters, so runtime code can change them on the shared instance, and
    /// every later reader of Values.Instance sees the new value.
    /// </summary>
    public int AiTotalUpdateFreq { get { return aiTotalUpdateFreq; } set { aiTotalUpdateFreq = value; } }
    public int AiEvadeTime { get { return aiEvadeTime; } set { aiEvadeTime = value; } }
    /// <summary>
    /// The minimum and maximum of each pair are stored independently; setting one never adjusts the
    /// other.
    /// </summary>
    public int AiInitialTailLengthMin { get { return aiInitialTailLengthMin; } set { aiInitialTailLengthMin = value; } }
    public int AiInitialTailLengthMax { get { return aiInitialTailLengthMax; } set { aiInitialTailLengthMax = value; } }
    public int AiAutoStretchTailMin { get { return aiAutoStretchTailMin; } set { aiAutoStretchTailMin = value; } }
    public int AiAutoStretchTailMax { get { return aiAutoStretchTailMax; } set { aiAutoStretchTailMax = value; } }
}
