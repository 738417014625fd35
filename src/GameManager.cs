/*
 * Runs one round of a snake-style arena game as a scene singleton. It reads area sizes and
 * difficulty from Values and collects the player (the first child of charactersContainer) and the
 * AI characters. A coroutine keeps respawning AI characters from a dead queue. Each frame, Update
 * handles one queued collision, toggles kill and evade windows, and wakes AI near the player while
 * pausing the rest. Starting a game runs SpawnPlayerRoutine. A player death runs FinishGame, which
 * leads to either a revive offer or the dead screen and the saving of results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Instance
    /// </summary>
    private static GameManager instance;

    /// <summary>
    /// All characters container transform.
    /// </summary>
    public Transform charactersContainer;

    /// <summary>
    /// The enemy environment.
    /// </summary>
    public Polarith.AI.Move.AIMEnvironment enemyEnvironment;

    /// <summary>
    /// All characters, player and ai
    /// </summary>
    [HideInInspector] public Character[] characters;

    /// <summary>
    /// The player.
    /// </summary>
    [SerializeField] private Character player;

    /// <summary>
    /// Collisions reported by AddCharacter2DeadList wait here until CharacterDeadCheck handles
    /// them, one per frame.
    /// </summary>
    private List<CharacterCollision> DeadCheckList = new List<CharacterCollision>();

    /// <summary>
    /// Raised by SetDifficultySetting and cleared by Update once evadetimer reaches the current
    /// setting's EvadeInterval.
    /// </summary>
    private bool isEvade;

    public SpriteRenderer backgroundSprite;
    public SpriteRenderer warningSprite;
    public SpriteRenderer dangerSprite;
    public Color[] colors;

    /// <summary>
    /// Time.time when the current run started; a revive shifts it back so GameLength keeps counting
    /// from where the run left off.
    /// </summary>
    private float startTime;
    private float gameLength;
    /// <summary>
    /// True once the current run has been revived; FinishGame then skips the revive offer and
    /// SetGameResult picks the "Revived" analytics events.
    /// </summary>
    private bool revive;
    #region | GAME_DELEGATES |

    public delegate void GameActions();

    /// <summary>
    /// Occurs when on game start.
    /// </summary>
    public static event GameActions OnGameStart;

    /// <summary>
    /// Occurs when on game end.
    /// </summary>
    public static event GameActions OnGameEnd;

    #endregion

    public bool screenshotTaken;

    #region | PUBLIC_VARIABLES |

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>
    /// The instance.
    /// </value>
    public static GameManager Instance
    {
        get
        {
            return instance;
        }
    }


    /// <summary>
    /// Gets the selected controller.
    /// </summary>
    /// <value>
    /// The selected controller.
    /// </value>
    public ControllerType SelectedController
    {
        get
        {
            // Falls back to 2 when nothing has been stored yet.
            int selected = PlayerPrefs.GetInt("SelectedController", 2);

            // A stored integer that matches no ControllerType member, for example 7 when the enum
            // has fewer members, falls through to Dynamic.
            if (Enum.IsDefined(typeof(ControllerType), selected))
            {
                return (ControllerType)selected;
            }

            return ControllerType.Dynamic;
        }
        set
        {
            PlayerPrefs.SetInt("SelectedController", (int)value);
        }
    }

    /// <summary>
    /// Gets the player.
    /// </summary>
    /// <value>
    /// The player.
    /// </value>
    public Character Player { get { return player; } }

    public bool IsEvade { get { return isEvade; } }

    public float GameLength
    {
        get
        {
            // While the player lives the length is recomputed each read; after death the last
            // value stays frozen, and FinishGame also sets it.
            if (player.Alive)
            {
                gameLength = Time.time - startTime;
            }

            return gameLength;
        }
    }

    /// <summary>
    /// Gets the rule area edge.
    /// </summary>
    /// <value>
    /// The area edge.
    /// </value>
    public float AreaEdge { get { return areaEdge; } }

    /// <summary>
    /// Gets the warninig edge.
    /// </summary>
    /// <value>
    /// The warninig edge.
    /// </value>
    public float WarninigEdge { get { return warningEdge; } }

    /// <summary>
    /// Gets the danger edge.
    /// </summary>
    /// <value>
    /// The danger edge.
    /// </value>
    public float DangerEdge { get { return dangerEdge; } }

    /// <summary>
    /// Active ai characters in view
    /// </summary>
    public List<AICharacter> ActiveEnemies = new List<AICharacter>();

    #endregion

    #region | PRIVATE_VARIABLES |
    /// <summary>
    /// Holds AI characters waiting to be respawned by ReviveCharacterRoutine; filled at Start and
    /// by AddDeadCharacter.
    /// </summary>
    private Queue<Character> deadCharacters;

    /// <summary>
    /// Rule area area edge value
    /// </summary>
    private float areaEdge;

    /// <summary>
    /// Warning area edge value
    /// </summary>
    private float warningEdge;

    /// <summary>
    /// Danger arae edge value
    /// </summary>
    private float dangerEdge;

    /// <summary>
    /// All ai characters
    /// </summary>
    public AICharacter[] aiCharacters;

    private int currentSkinIndex;

    private int tempScore;

    /// <summary>
    /// Seconds the kill window has been open in the current run; Update keeps calling
    /// KillCharacter(bool) until it reaches KillInterval.
    /// </summary>
    private float killtimer;
    private float evadetimer;

    private int difficultySettingIndex;
    /// <summary>
    /// Only ever set true by SetDifficultySetting; Update clears it when the kill window ends.
    /// </summary>
    private bool killActive;

    /// <summary>
    /// Guards SpawnPlayerRoutine so that a second start request made while a spawn is still in
    /// progress does nothing.
    /// </summary>
    private bool playerSpawning;

    private Vector2 v2Zero = new Vector2(0, 0);
    private Vector2 v2Up = new Vector2(0, 1);
    private Vector2 v2Right = new Vector2(1, 0);
    private Vector2 v2One = new Vector2(1, 1);

    private WaitForEndOfFrame wfof = new WaitForEndOfFrame();

    /// <summary>
    /// Fixed-size overlap buffers: cols serves the spawn routine, _cols serves KillCharacter(bool),
    /// and tempHits serves MoveAIInView. Hits beyond each capacity are dropped.
    /// </summary>
    private Collider2D[] cols = new Collider2D[15];
    private Collider2D[] _cols = new Collider2D[15];
    private Collider2D[] tempHits = new Collider2D[21];

    private List<AICharacter> deactiveCharacters = new List<AICharacter>();
    #endregion

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        // A second GameManager destroys its own GameObject, so Instance always refers to the first
        // one that woke up.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
        // Each edge is half of its configured size, so it is measured from the center; for example
        // an AreaSize of 200 gives areaEdge 100 and a playable square from -100 to 100.
        areaEdge = Values.Instance.AreaSize / 2;
        warningEdge = Values.Instance.WarningSize / 2f;
        dangerEdge = Values.Instance.DangerSize / 2f;

        backgroundSprite.size = v2One * areaEdge;
        warningSprite.size = v2One * warningEdge;
        dangerSprite.size = v2One * dangerEdge;

        deadCharacters = new Queue<Character>();

        // Every child of the container is expected to hold the Character on its own first child,
        // and the character at index 0 is the player.
        characters = new Character[charactersContainer.childCount];

        for (int i = 0; i < charactersContainer.childCount; i++)
        {
            characters[i] = charactersContainer.GetChild(i).GetChild(0).GetComponent<Character>();
        }

        // AI character i sits at aiCharacters[i - 1]; MoveAIInView relies on this offset when it
        // maps a tail owner's Index to an AI.
        aiCharacters = new AICharacter[characters.Length - 1];
        for (int i = 1; i < characters.Length; i++)
        {
            aiCharacters[i - 1] = characters[i].GetComponent<AICharacter>();
        }

        // Must run after aiCharacters is filled, because the pool sizes itself from
        // aiCharacters.Length.
        HitBoxPool.Instance.Initialize();

        player.Initialize(0);

        // Every AI starts in the dead queue, so ReviveCharacterRoutine brings them onto the field
        // one at a time instead of all spawning at once.
        for (int i = 1; i < characters.Length; i++)
        {
            characters[i].Initialize(i);
            deadCharacters.Enqueue(characters[i]);
        }

        StartCoroutine(ReviveCharacterRoutine());

        Invoke("CheckSkin", 0.1f);
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        // Handles at most one reported collision per frame.
        CharacterDeadCheck();

        if (!player.Alive)
        {
            // While the player is dead, AI around the player's last position stay active, with the
            // rank-based update frequency.
            MoveAIInView(player.transform.localPosition, true);
        }
        else
        {
            // During the kill window, characters far outside the player's view are removed every
            // frame.
            if (killActive && killtimer < Values.Instance.DifficultySettings[difficultySettingIndex].KillInterval)
            {
                KillCharacter(killActive);
                killtimer += Time.deltaTime;
            }
            else
            {
                killActive = false;
            }

            if (evadetimer < Values.Instance.DifficultySettings[difficultySettingIndex].EvadeInterval)
            {
                evadetimer += Time.deltaTime;
            }
            else
            {
                isEvade = false;
            }
        }

        // Checks one AI per frame in round-robin order; for example, with 20 AI characters, frame
        // 45 checks aiCharacters[5].
        AICharacter aiCharacter = aiCharacters[Time.frameCount % (aiCharacters.Length)];
        if (aiCharacter.Alive && aiCharacter.isPause)
        {
            // The gap between the AI's stored TailLength and its measured tail length, for a
            // paused AI that is still alive.
            tempScore = aiCharacter.TailLength - aiCharacter.GetTailLength();
            if (tempScore >= 5)
            {
                int score = 0;

                // Random.Range with integers excludes the maximum, so a gap of 12 hands out 5 to
                // 11, and a gap of 25 or more hands out 5 to 24 per call.
                if (tempScore >= 25)
                {
                    score = UnityEngine.Random.Range(5, 25);
                }
                else
                {
                    score = UnityEngine.Random.Range(5, tempScore);
                }

                if (aiCharacter.DistributeScore(score))
                {
                    tempScore -= score;
                }
            }
        }
    }

    /// <summary>
    /// Start game
    /// set start time and spawn player
    /// </summary>
    public void StartGame(int length = -1)
    {
        // A length of -1 means the configured default starting length.
        if (length == -1)
        {
            length = Values.Instance.CharacterLength;
        }

        currentSkinIndex = SkinCollection.Instance.SelectedSkinIndex;
        startTime = Time.time;
        StartCoroutine(SpawnPlayerRoutine(length));
    }

    private void SetDifficultySetting()
    {
        // Both window timers restart at zero for every spawn, so each run or revive gets a fresh
        // kill window and a fresh evade window.
        killtimer = 0;
        evadetimer = 0;

        // Walks the settings in order and picks the first one whose BestScore is above the
        // player's best tail length. Each setting it passes over raises the flags from the setting
        // at the current index and moves the index to the last setting. If none qualifies, the
        // last setting is used.
        for (int i = 0; i < Values.Instance.DifficultySettings.Count; i++)
        {

            if (ScoreManager.BestTailLength < Values.Instance.DifficultySettings[i].BestScore)
            {
                if (Values.Instance.DifficultySettings[i].KillInterval > 0)
                {
                    killActive = true;
                }
                if (Values.Instance.DifficultySettings[i].EvadeInterval > 0)
                {
                    isEvade = true;
                }

                difficultySettingIndex = i;
                break;
            }
            else
            {
                if (Values.Instance.DifficultySettings[difficultySettingIndex].KillInterval > 0)
                {
                    killActive = true;
                }
                if (Values.Instance.DifficultySettings[difficultySettingIndex].EvadeInterval > 0)
                {
                    isEvade = true;
                }

                difficultySettingIndex = Values.Instance.DifficultySettings.Count - 1;
            }
        }
    }

    public void StartGameFromRevive()
    {
        // Keeps the player's current tail length and kill count instead of resetting them.
        StartCoroutine(SpawnPlayerRoutine(player.TailLength, player.killCount, true));
    }

    /// <summary>
    /// Starts the game width skin.
    /// </summary>
    /// <param name="skinIndex">Index of the skin.</param>
    public void StartGameWithSkin(int skinIndex)
    {
        currentSkinIndex = skinIndex;
        startTime = Time.time;
        StartCoroutine(SpawnPlayerRoutine(Values.Instance.CharacterLength));
    }

    /// <summary>
    /// Spawns the player routine.
    /// </summary>
    /// <returns>Wait frame</returns>
    private IEnumerator SpawnPlayerRoutine(int length, int killCount = 0, bool revive = false)
    {
        // if player spawning not start
        if (!playerSpawning)
        {
            // player spawning start
            playerSpawning = true;

            // revive process
            this.revive = revive;

            // if not revive
            if (!revive)
            {
                // A fresh run resets the clock and counts as a new play.
                startTime = Time.time;
                gameLength = 0f;
                DataManager.TotalPlayCount++;
            }
            else
            {
                // For example, if the player died after 40 seconds and revives at Time.time 100,
                // startTime becomes 60, so GameLength continues from 40.
                startTime = Time.time - gameLength;
            }

            // wait frame for kill area objects
            while (true)
            {
                // initilize spawning count
                int count = 0;

                // Recomputed on every spawn attempt, so the kill and evade windows start with the
                // player's spawn.
                SetDifficultySetting();

                Vector3 position;
                if (!revive)
                {
                    // Tries up to 10 random spots for one with no tail or head within
                    // PlayerBornRadius. If all 10 are taken, count reaches 11, the loop waits a
                    // frame and the search starts over.
                    do
                    {
                        count++;

                        // get random position for spawning
                        position = GetRandomPosition();
                    }
                    while (Physics2D.OverlapCircle(position, Values.Instance.PlayerBornRadius, 1 << GameLayers.Tail.Value | 1 << GameLayers.Character.Value) && count < 11);
                }
                else
                {
                    // A revive takes any random spot and clears a small circle around it instead
                    // of searching; count stays 0, so the spawn always goes ahead.
                    position = GetRandomPosition();

                    // When killActive is set, the larger view-radius clear below covers this area
                    // anyway.
                    if (!killActive)
                    {
                        int colLength = Physics2D.OverlapCircleNonAlloc(position, Values.Instance.CharacterBornRadiusToHead / 3, cols, 1 << GameLayers.Tail.Value | 1 << GameLayers.Character.Value);
                        for (int i = 0; i < colLength; i++)
                        {
                            if (cols[i].CompareTag("Character"))
                            {
                                cols[i].GetComponent<Character>().FinalizeImmediate();
                            }
                            else if (cols[i].CompareTag("Tail"))
                            {
                                // Hitting a tail removes the whole character that owns it, not
                                // only that segment.
                                cols[i].GetComponent<TailCollider>().Owner.FinalizeImmediate();
                            }
                        }
                    }
                }

                // if count is less than max
                if (count < 11)
                {
                    // if killActive, kill out current view objecst
                    if (killActive)
                    {
                        // get view edge magnitude
                        int colLength = Physics2D.OverlapCircleNonAlloc(position, FollowingCamera.Instance.GetEdgeDistance(), cols, 1 << GameLayers.Tail.Value | 1 << GameLayers.Character.Value);

                        for (int i = 0; i < colLength; i++)
                        {
                            if (cols[i].CompareTag("Character"))
                            {
                                cols[i].GetComponent<Character>().FinalizeImmediate();
                            }
                            else if (cols[i].CompareTag("Tail"))
                            {
                                cols[i].GetComponent<TailCollider>().Owner.FinalizeImmediate();
                            }
                        }

                        yield return wfof;
                    }

                    // spawn player in specified cordinates
                    SpawnCharacter(Values.Instance.PlayerName, currentSkinIndex, player, position, length, killCount);

                    // open and close screens
                    UIScreenController.Instance.OpenGame();

                    // Raised only after the player is placed and the game screen is open, so
                    // subscribers see a live player.
                    if (OnGameStart != null)
                    {
                        OnGameStart();
                    }

                    break;
                }

                // wait frame
                yield return wfof;
            }

            // spawning end
            playerSpawning = false;
        }
    }

    public void KillCharacter(bool killActive)
    {
        if (killActive)
        {
            float viewEdgeDist = FollowingCamera.Instance.GetEdgeDistance();
            // Searches a radius of CharacterBornRadiusToHead + 10 around the player. Heads are
            // removed only beyond the view edge plus 5, and tail owners whose head is beyond the
            // view edge; the player is never removed.
            int _colLength = Physics2D.OverlapCircleNonAlloc(player.Position, Values.Instance.CharacterBornRadiusToHead + 10, _cols, 1 << GameLayers.Tail.Value | 1 << GameLayers.Character.Value);
            for (int i = 0; i < _colLength; i++)
            {
                if (_cols[i].CompareTag("Character"))
                {
                    Character character = _cols[i].GetComponent<Character>();
                    if (character != player && DistanceCalculate(player.Position, character.Position) > viewEdgeDist + 5)
                    {
                        // Finalize is used here, while the spawn routine uses FinalizeImmediate.
                        character.Finalize();
                    }
                }
                else if (_cols[i].CompareTag("Tail"))
                {
                    Character tailOwner = _cols[i].GetComponent<TailCollider>().Owner;
                    if (tailOwner != player && DistanceCalculate(player.Position, tailOwner.Position) > viewEdgeDist)
                    {
                        tailOwner.Finalize();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the ai in view.
    /// </summary>
    /// <param name="pos">The pos.</param>
    public void MoveAIInView(Vector3 pos, bool useRankForFrequance = false)
    {
        // clear active character array for refresh
        ActiveEnemies.Clear();

        // active character array for release ai characters
        // get colliders from characters view area
        int tempHitLength = Physics2D.OverlapCircleNonAlloc(pos, Values.Instance.CharacterCheckRadius, tempHits, 1 << GameLayers.Tail.Value | 1 << GameLayers.Character.Value);

        TailCollider tailCollider = null;
        AICharacter aiCharacter = null;
        // traverse current view area all
        for (int i = 0; i < tempHitLength; i++)
        {
            aiCharacter = null;
            // if game object with tail tag
            // try detect owner object of tail
            if (tempHits[i].CompareTag(GameLayers.Tail.Name))
            {
                tailCollider = tempHits[i].GetComponent<TailCollider>();
                // The player's own tail is skipped; any other owner index maps to the AI array
                // through the offset of one.
                if (tailCollider.Owner.Index != player.Index)
                {
                    aiCharacter = aiCharacters[tailCollider.Owner.Index - 1];
                }
            }
            // if game object with character tag
            // return AICharacter object
            else if (tempHits[i].CompareTag(GameLayers.Character.Name))
            {
                aiCharacter = tempHits[i].GetComponent<AICharacter>();
            }

            // if ai character object exist and not added in list, add and chamge some variables
            if (aiCharacter != null && !ActiveEnemies.Contains(aiCharacter))
            {
                ActiveEnemies.Add(aiCharacter);
                // Each AI is woken once per call, even when several of its segments are in range.
                aiCharacter.CharacterPause(false, useRankForFrequance);
            }
        }

        // get deactive ai characters for pause
        deactiveCharacters.Clear();
        int activeEnemyCount = ActiveEnemies.Count;
        // Compares by Index against the active list; every AI not found there is paused below, so
        // each call updates the pause state of every AI.
        for (int i = 0; i < aiCharacters.Length; i++)
        {
            bool isActive = false;
            for (int j = 0; j < activeEnemyCount; j++)
            {
                if (ActiveEnemies[j].Index == aiCharacters[i].Index)
                {
                    isActive = true;
                    break;
                }
            }

            if (isActive == false)
            {
                deactiveCharacters.Add(aiCharacters[i]);
            }
        }

        // pause all deactive ai characters
        foreach (AICharacter deactiveCharacter in deactiveCharacters)
        {
            deactiveCharacter.CharacterPause(true, useRankForFrequance);
        }
    }

    /// <summary>
    /// Revives the character routine.
    /// </summary>
    /// <returns>Wait seconds</returns>
    private IEnumerator ReviveCharacterRoutine()
    {
        // Created once and reused on every pass of the loop.
        var waitUntil = new WaitUntil(() => deadCharacters.Count > 0);
        var wfs = new WaitForSeconds(0.05f);

        int tailLength = 10;
        while (true)
        {
            //wait for dead character
            yield return waitUntil;

            yield return wfs;

            Vector3 position;

            // Tries one random position per frame until no tail or head lies within
            // CharacterBornRadiusToHead, so a crowded field delays the respawn instead of stacking
            // characters.
            do
            {
                yield return wfof;

                position = GetRandomPosition();
            }
            while (Physics2D.OverlapCircle(position, Values.Instance.CharacterBornRadiusToHead, 1 << GameLayers.Tail.Value | 1 << GameLayers.Character.Value));

            // Dequeued only once a free spot is found, so the character stays queued while the
            // search runs.
            Character c = deadCharacters.Dequeue();

            if (UnityEngine.Random.Range(0, 2) < 1)
            {
                // Integer Random.Range excludes the maximum, so the starting tail length is
                // between AiInitialTailLengthMin and AiInitialTailLengthMax - 1.
                tailLength = UnityEngine.Random.Range(Values.Instance.AiInitialTailLengthMin, Values.Instance.AiInitialTailLengthMax);
            }
            else
            {
                tailLength = UnityEngine.Random.Range(Values.Instance.AiInitialTailLengthMin, Values.Instance.AiInitialTailLengthMax);
            }

            SpawnCharacter(GetRandomName(), SkinStoreManager.Instance.GetRandomSkinIndex(), c, position, tailLength, 0);
        }
    }

    /// <summary>
    /// Spawns the character.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="skinIndex">Index of the skin.</param>
    /// <param name="character">The character.</param>
    /// <param name="position">The position.</param>
    /// <param name="characterLength">Length of the character.</param>
    public void SpawnCharacter(string name, int skinIndex, Character character, Vector3 position, int characterLength, int killCount)
    {
        // Activates the container child that was disabled around the Character, because the
        // Character sits one level below it.
        character.transform.parent.gameObject.SetActive(true);

        if (character == player)
        {
            character.Born(name, skinIndex, position, UnitDirection.None, characterLength, killCount);
        }
        else
        {
            // AI characters start moving in one of the UnitDirection values 0 to 3, while the
            // player starts with None.
            character.Born(name, skinIndex, position, (UnitDirection)UnityEngine.Random.Range(0, 4), characterLength, killCount);
        }
    }

    /// <summary>
    /// Finalizes the game.
    /// </summary>
    public void FinishGame(int kill = 0, int score = 0)
    {
        // Freezes the survival time at the moment of death.
        gameLength = Time.time - startTime;

        // A revive is offered only once per run and only when a rewarded ad is ready; otherwise
        // the dead screen follows after GameOverTimeout.
        if (revive || !AdManager.Instance.IsRewardedAdLoaded())
        {
            ShowDeadScreen(Values.Instance.GameOverTimeout);
        }
        else
        {
            UIScreenController.Instance.Invoke("OpenRevive", Values.Instance.GameOverTimeout);
        }
    }

    /// <summary>
    /// Shows the dead screen.
    /// </summary>
    /// <param name="delay">The delay.</param>
    public void ShowDeadScreen(float delay)
    {
        // set values
        // refresh game results screen
        UIScreenController.Instance.deadScreen.SetValues(player.TailLength, (int)gameLength, player.killCount, player.TailLength, ScoreManager.BestScore);

        // set some other game end process like next screen
        SetGameResult(player.Score, player.TailLength, player.killCount, (int)gameLength);

        // open game results screen
        UIScreenController.Instance.Invoke("OpenDead", delay);

        if (OnGameEnd != null)
        {
            OnGameEnd.Invoke();
        }
    }

    /// <summary>
    /// Add character to list for revive
    /// </summary>
    /// <param name="c">Character to add</param>
    public void AddDeadCharacter(Character c)
    {
        deadCharacters.Enqueue(c);
    }

    /// <summary>
    /// Returns Vector3 random position
    /// </summary>
    /// <returns></returns>
    public Vector3 GetRandomPosition()
    {
        // Keeps a 5-unit margin inside the area edge; for example, areaEdge 100 gives x and y
        // between -95 and 95, with z at 0.
        return new Vector3(UnityEngine.Random.Range(-areaEdge + 5, areaEdge - 5), UnityEngine.Random.Range(-areaEdge + 5, areaEdge - 5));
    }

    /// <summary>
    /// Returns random name
    /// </summary>
    /// <returns></returns>
    public string GetRandomName()
    {
        // A random integer from 0 to 9 above 1 picks from the name list 8 times in 10; otherwise a
        // fixed name is used. Any name longer than 16 characters is cut to 16.
        var randomName = (UnityEngine.Random.Range(0, 10) > 1) ? Values.Instance.names[UnityEngine.Random.Range(0, Values.Instance.names.Length)] : "snix.example";
        return randomName.Length > 16 ? randomName.Substring(0, 16) : randomName;
    }

    /// <summary>
    /// Returns true if pos is inside of the game field
    /// </summary>
    /// <returns></returns>
    public bool IsInsideOfMap(Vector3 pos)
    {
        // The inequalities are strict, so a point exactly on the edge counts as outside.
        return pos.x < areaEdge && pos.x > -areaEdge && pos.y < areaEdge && pos.y > -areaEdge;
    }

    /// <summary>
    /// Returns current position to designated position distance
    /// </summary>
    /// <returns></returns>
    public float DistanceCalculate(Vector3 v1, Vector3 v2)
    {
        // Plain Euclidean distance on x and y only; z is ignored. For example, (0,0) and (3,4)
        // give 5.
        float x = Mathf.Pow(v2.x - v1.x, 2);
        float y = Mathf.Pow(v2.y - v1.y, 2);

        return Mathf.Abs(Mathf.Sqrt(x + y));
    }

    /// <summary>
    /// Return true if pos is inside of living area
    /// </summary>
    /// <returns></returns>
    public bool IsInsideLivingArea(Vector3 pos)
    {
        // Uses the warning edge rather than the area edge, so the living area is the square inside
        // warningEdge.
        return pos.x < warningEdge && pos.x > -warningEdge && pos.y < warningEdge && pos.y > -warningEdge;
    }

    /// <summary>
    /// Kill progress
    /// </summary>
    /// <param name="killer"></param>
    /// <param name="killed"></param>
    public void KillCharacter(Character killer, Character killed)
    {
        // if character not dead
        if (killed.Alive)
        {
            // go to give points
            killer.killCount += 1;

            DieProgress(killed);
        }
    }

    /// <summary>
    /// Character die progress
    /// </summary>
    /// <param name="killed"></param>
    public void DieProgress(Character killed)
    {
        // if character not dead
        if (killed.Alive)
        {
            // if killed is player, game is end for player
            if (killed.Index == player.Index)
            {
                // game end info process
                FinishGame(killed.killCount, killed.TailLength);
            }

            // character die. character smashed
            killed.Finalize();
        }
    }

    /// <summary>
    /// Convert to UnitDirection from Vector2 direction.
    /// </summary>
    /// <param name="dir">The dir.</param>
    /// <returns></returns>
    public UnitDirection GetUnitDirectionFromVector2(Vector2 dir)
    {
        var result = v2Zero;

        // The larger axis wins and a tie goes to y. Mathf.Sign returns 1 for zero, so (3,-5) gives
        // Down, (2,2) gives Up, and a zero vector gives Up.
        if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
        {
            result = v2Right * Mathf.Sign(dir.x);
        }
        else
        {
            result = v2Up * Mathf.Sign(dir.y);
        }

        if (result.x != 0)
        {
            if (result.x > 0)
            {
                return UnitDirection.Right;
            }
            else
            {
                return UnitDirection.Left;
            }
        }
        else if (result.y != 0)
        {
            if (result.y > 0)
            {
                return UnitDirection.Up;
            }
            else
            {
                return UnitDirection.Down;
            }
        }
        return UnitDirection.None;
    }

    /// <summary>
    /// Sets the game result values to DataManager class.
    /// </summary>
    /// <param name="score">The score.</param>
    /// <param name="tailLength">Length of the tail.</param>
    /// <param name="killCount">The kill count.</param>
    /// <param name="surviveTime">The survive time.</param>
    private void SetGameResult(int score, int tailLength, int killCount, int surviveTime)
    {
        // The last-run values come from the player's fields, while the best-value checks below use
        // the arguments.
        ScoreManager.LastSurviveTime = gameLength;
        ScoreManager.LastScore = player.Score;
        ScoreManager.LastTailLength = player.TailLength;
        ScoreManager.LastKill = player.killCount;
        // The lifetime kill total grows on every result, including after a revive, so a revived
        // run adds its kills at each death.
        ScoreManager.TotalKillCount += ScoreManager.LastKill;

        // Each new best is stored, and some are also sent to analytics and the social leaderboard.
        if (killCount > ScoreManager.BestKill)
        {
            ScoreManager.BestKill = killCount;
            AnalyticManager.SetGameAnalyticCustomDimension01(killCount);

            SocialPlatformsManager.instance.SendBestKillCount(killCount);
        }
        if (score > ScoreManager.BestScore)
        {
            ScoreManager.BestScore = score;
            AnalyticManager.SetGameAnalyticCustomDimension02(score);
        }
        if (surviveTime > ScoreManager.BestSurviveTime)
        {
            ScoreManager.BestSurviveTime = surviveTime;
            AnalyticManager.SetGameAnalyticCustomDimension03(surviveTime);

            SocialPlatformsManager.instance.SendBestSurviveTime(surviveTime);
        }
        if (tailLength > ScoreManager.BestTailLength)
        {
            ScoreManager.BestTailLength = tailLength;

            SocialPlatformsManager.instance.SendLongestSnix(tailLength);
        }

        // Revived runs report under separate event names, so they can be told apart from first
        // attempts.
        if (!revive)
        {
            AnalyticManager.SendEvent("GD_Player_GameResult_Kills", killCount);
            AnalyticManager.LogGD_PlayerEvent("GameResult", "Kills", killCount);

            AnalyticManager.SendEvent("GD_Player_GameResult_TailLength", tailLength);
            AnalyticManager.LogGD_PlayerEvent("GameResult", "TailLength", tailLength);

            AnalyticManager.SendEvent("GD_Player_GameResult_Score", score);
            AnalyticManager.LogGD_PlayerEvent("GameResult", "Score", score);

            AnalyticManager.SendEvent("GD_Player_GameResult_SurvivalTime", surviveTime);
            AnalyticManager.LogGD_PlayerEvent("GameResult", "SurvivalTime", surviveTime);

        }
        else
        {
            AnalyticManager.SendEvent("GD_Player_GameResult_KillsRevived", killCount);
            AnalyticManager.LogGD_PlayerEvent("GameResult", "KillsRevived", killCount);

            AnalyticManager.SendEvent("GD_Player_GameResult_TailLengthRevived", tailLength);
            AnalyticManager.LogGD_PlayerEvent("GameResult", "TailLengthRevived", tailLength);

            AnalyticManager.SendEvent("GD_Player_GameResult_ScoreRevived", score);
            AnalyticManager.LogGD_PlayerEvent("GameResult", "ScoreRevived", score);

            AnalyticManager.SendEvent("GD_Player_GameResult_SurvivalTimeRevived", surviveTime);
            AnalyticManager.LogGD_PlayerEvent("GameResult", "SurvivalTimeRevived", surviveTime);

        }
    }

    public static Vector2 GetRandomDirection()
    {
        // An integer from -100 to 99 divided by 100 gives x in [-1, 0.99]; y is 1 - |x| with a
        // random sign, so |x| + |y| is 1, but the vector is not unit length. For example, x 0.3
        // gives y 0.7 or -0.7.
        var random = UnityEngine.Random.Range(-100, 100) / 100f;
        var other = (1 - Mathf.Abs(random)) * (UnityEngine.Random.Range(0, 2) > 0 ? 1 : -1);

        return new Vector2(random, other);
    }

    public static float Angle(Vector2 vec1, Vector2 vec2)
    {
        // Subtracting 180 turns the angle of vec1 - vec2 into the heading from vec1 toward vec2,
        // then wraps it to [0, 360). For example, vec1 (1,0) and vec2 (0,0) give 180.
        float angle = Mathf.Atan2(vec1.y - vec2.y, vec1.x - vec2.x) * Mathf.Rad2Deg - 180;
        if (angle < 0)
        {
            angle += 360;
        }

        return angle;
    }

    private void CharacterDeadCheck()
    {
        if (DeadCheckList.Count > 0)
        {
            // An entry counts only if the victim is still alive and the killer is still alive. Any
            // other entry is dropped without effect, and the next entry waits for the next frame.
            if (DeadCheckList[0].Killed.Alive)
            {
                if (DeadCheckList[0].Killer.Alive)
                {
                    if (DeadCheckList[0].CollisionPoint == CharacterCollisionPoint.Head)
                    {
                        // notifier process for smash
                        if (DeadCheckList[0].Killer.Index == player.Index)
                        {
                            Notifier.instance.AddSmashMessage(DeadCheckList[0].Killed.name, "You smashed ", DeadCheckList[0].Killer.SkinObject.skinSprites.headSprite, DeadCheckList[0].Killed.SkinObject.skinSprites.headSprite);
                            AnalyticManager.SendEvent("GD_Player_Kill_Smash");

                            AnalyticManager.LogGD_PlayerEvent("Kill", "Smash");
                        }
                        else if (DeadCheckList[0].Killed.Index == player.Index)
                        {
                            Notifier.instance.AddSmashMessage(DeadCheckList[0].Killer.name, "You were smashed by", DeadCheckList[0].Killer.SkinObject.skinSprites.headSprite, DeadCheckList[0].Killed.SkinObject.skinSprites.headSprite);

                            AnalyticManager.SendEvent("GD_Player_Death_Smash");
                            AnalyticManager.LogGD_PlayerEvent("Death", "Smash");

                        }
                    }
                    else
                    {
                        // notifier process for crash
                        if (DeadCheckList[0].Killer.Index == player.Index)
                        {
                            Notifier.instance.AddCrashMessage(DeadCheckList[0].Killed.name, "You killed ", DeadCheckList[0].Killed.SkinObject.skinSprites.headSprite, DeadCheckList[0].Killer.SkinObject.skinSprites.headSprite);

                            AnalyticManager.SendEvent("GD_Player_Kill_Tail");
                            AnalyticManager.LogGD_PlayerEvent("Kill", "Tail");

                        }
                        else if (DeadCheckList[0].Killed.Index == player.Index)
                        {
                            Notifier.instance.AddCrashMessage(DeadCheckList[0].Killer.name, "You were killed by ", DeadCheckList[0].Killed.SkinObject.skinSprites.headSprite, DeadCheckList[0].Killer.SkinObject.skinSprites.headSprite);

                            AnalyticManager.SendEvent("GD_Player_Death_Tail");
                            AnalyticManager.LogGD_PlayerEvent("Death", "Tail");

                        }
                    }

                    KillCharacter(DeadCheckList[0].Killer, DeadCheckList[0].Killed);

                    // The handled entry is removed and the method returns, so only one kill is
                    // handled per frame.
                    DeadCheckList.Remove(DeadCheckList[0]);

                    return;
                }
            }

            DeadCheckList.Remove(DeadCheckList[0]);
        }
    }

    public void AddCharacter2DeadList(Character killer, Character killed, CharacterCollisionPoint collisionPoint)
    {
        DeadCheckList.Add(new CharacterCollision(killer, killed, collisionPoint));
        RefreshDeadList();
    }

    private void RefreshDeadList()
    {
        // Sorted in ascending order of CollisionPoint value after every add, so lower-valued
        // collision points are handled first. OrderBy is stable, so equal entries keep the order
        // they arrived in.
        DeadCheckList = DeadCheckList.OrderBy(c => c.CollisionPoint).ToList();
    }

    #region | VERSION_SYSTEM |

    private void CheckSkin()
    {
        // Runs 0.1 seconds after Start; the congratulations screen opens only if the checks left
        // entries in IndexList.
        SkinCollection.Instance.DailyPlayCalculation();
        SkinCollection.Instance.Check4RewardedSkin(SkinCondition.DailyPlay, DataManager.ConsecutiveDailyPlay);
        SkinCollection.Instance.CheckItems(false);
        if (SkinCollection.Instance.IndexList.Count > 0)
            UIScreenController.Instance.OpenCongrats();
    }

    #endregion | VERSION_SYSTEM |

    private void OnApplicationPause(bool pauseStatus)
    {
        // Sending the app to the background while the player is alive ends the run through the
        // normal death path.
        if (pauseStatus)
        {
            if (player.Alive)
            {
                DieProgress(player);
            }
        }
    }
}
