/*
 * Drives an enemy snake on a grid by feeding Polarith steering behaviours and turning their
 * decided direction into one of four headings that never reverse. aimDanger gets the other
 * characters plus pooled hit boxes, which are moved to the nearest tail hit along evenly spaced
 * rays each frame. aimInterest gets the collectibles inside its radius. While paused the character
 * stops moving and its score grows on a timer from a shuffled set of values. CharacterPause and
 * SetUpdateFreq share the AI update budget among active enemies, and the tail-length speed tiers
 * set the velocity when a character resumes.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Polarith.AI.Move;
using UnityEngine;
using Random = UnityEngine.Random;

public class AICharacter : Character
{
    public enum AIType
    {
        None,
        Killer
    }

    public int enemyCount, collectibleCount;
    /// <summary>
    /// Holds five tail amounts that are added in turn, one per second, while the character is
    /// paused; Start fills and shuffles them.
    /// </summary>
    private int[] autoScoreValues = new int[5];
    private float goUntil, stopTimer, tempDist = 999f;
    private bool changed, isFollow;
    public AIMContext Context;
    public AIMSeek aimDanger, aimInterest;
    public AIMFollow aimFollow;
    public AIMEvade EvadeFromPlayer;
    /// <summary>
    /// Unit ray directions that SetEnemyHitBoxes casts along, one for each hit box, so its length
    /// must equal hitBoxes.Length.
    /// </summary>
    private Vector2[] degs;
    protected HitBox[] hitBoxes;
    protected Vector3 initialHitBoxPos;
    public bool AvoidFromOwnTail, isPause;
    public AIType AIcharacterType;

    private int tempScore;
    private bool evadeActive;
    private float faketimer;
    private int addScoreCounter;
    private Vector2 boxSize;
    private RaycastHit2D tempRay;
    private List<UnitDirection> _dir;

    private void Start()
    {
        var unluckyScore = Random.Range(Values.Instance.AiAutoStretchTailMin, Values.Instance.AiAutoStretchTailMax);
        // side starts at 2 for five slots, so the values run from unluckyScore-2 to
        // unluckyScore+2; for example unluckyScore 1 gives 0,0,1,2,3, because lower values are
        // clamped at zero.
        var side = autoScoreValues.Length / 2;
        for (var i = 0; i < autoScoreValues.Length; i++)
        {
            if (0 <= side)
            {
                if (0 <= unluckyScore - side)
                {
                    autoScoreValues[i] = unluckyScore - side;
                }
                else
                {
                    autoScoreValues[i] = 0;
                }

                side--;
            }
            else
            {
                // Once side is negative, each slot is one more than the slot before it, which
                // continues the run above the centre value.
                autoScoreValues[i] = autoScoreValues[i - 1] + 1;
            }
        }

        System.Random rnd = new System.Random();
        // Sorting by a random key shuffles the order, so paused characters do not all grow in the
        // same pattern.
        autoScoreValues = autoScoreValues.OrderBy(x => rnd.Next()).ToArray();

        // The character's own object is left out of aimDanger, so it is not repelled by itself.
        foreach (var ch in GameManager.Instance.characters)
        {
            if (ch.Index != index)
            {
                aimDanger.GameObjects.Add(ch.gameObject);
            }
        }

        // The four corners of a square half the area edge from the origin.
        _directions = new List<Vector2>()
        {
            new Vector2(GameManager.Instance.AreaEdge / 2, GameManager.Instance.AreaEdge / 2),
            new Vector2(-GameManager.Instance.AreaEdge / 2, GameManager.Instance.AreaEdge / 2),
            new Vector2(-GameManager.Instance.AreaEdge / 2, -GameManager.Instance.AreaEdge / 2),
            new Vector2(GameManager.Instance.AreaEdge / 2, -GameManager.Instance.AreaEdge / 2),
        };
    }

    public override void Initialize(int index)
    {
        base.Initialize(index);
        // The step is an integer, 360 / count, so a count of 8 gives rays every 45 degrees, while
        // a count of 7 gives steps of 51 and leaves a small gap before 360.
        degs = new Vector2[Values.Instance.AIHitBoxCount];
        for (int i = 0; i < degs.Length; i++)
        {
            degs[i] = Angle((360 / degs.Length) * i);
        }

        // Hit boxes not in use are parked at this far-off point, so the steering ignores them
        // without having to disable them.
        this.initialHitBoxPos = new Vector3(-5000, -5000);
        this.hitBoxes = new HitBox[Values.Instance.AIHitBoxCount];
        for (var i = 0; i < this.hitBoxes.Length; i++)
        {
            // Each hit box sits under the character's parent, so the local positions written later
            // share its space, and it is tagged with the owner index.
            this.hitBoxes[i] = HitBoxPool.Instance.GetHitBox();
            this.hitBoxes[i].transform.parent = this.transform.parent;
            this.aimDanger.GameObjects.Add(this.hitBoxes[i].gameObject);
            this.hitBoxes[i].OwnerIndex = index;
        }
    }

    public override void Born(string name, int skinIndex, Vector3 position, UnitDirection direction, int tailLength,
        int killCount)
    {
        base.Born(name, skinIndex, position, direction, tailLength, killCount);
        isPause = false;
    }

    protected override void LateUpdate()
    {
        if (isPause == false)
        {
            base.LateUpdate();
        }
    }

    protected override void Update()
    {
        if (isPause == false)
        {
            if (Alive)
            {
                switch (AIcharacterType)
                {
                    case AIType.None:
                        //SIMPLE AI
                        if (EvadeFromPlayer.GameObjects[0].activeInHierarchy)
                        {
                            // isEvadeSet starts true and flips on each change, so SetEvade runs
                            // only once each time GameManager.IsEvade changes, not every frame.
                            if (GameManager.Instance.IsEvade && isEvadeSet)
                            {
                                SetEvade(true);
                                isEvadeSet = false;
                            }
                            else if (!GameManager.Instance.IsEvade && !isEvadeSet)
                            {
                                SetEvade(false);
                                isEvadeSet = true;
                            }
                        }

                        // The order matters: danger markers and interest targets must be refreshed
                        // before Context.DecidedDirection is read.
                        SetEnemyHitBoxes();
                        SetTargetCollectibles();
                        SetDirection((Vector2) this.Context.DecidedDirection);

                        break;
                    case AIType.Killer:
                        break;
                    default:
                        break;
                }
            }

            base.Update();
        }
        else
        {
            // Wraps the index before it is used, so the five auto-score values repeat in a cycle
            // while the character stays paused.
            if (addScoreCounter == autoScoreValues.Length)
            {
                addScoreCounter = 0;
            }
            // faketimer goes up every frame, paused or not, so when a pause begins the first point
            // can be added at once if more than a second has built up.
            if (faketimer > 1)
            {
                faketimer = 0;
                AddPoint(autoScoreValues[addScoreCounter] * Values.Instance.PointPerLength);
                addScoreCounter++;

            }
        }

        faketimer += Time.deltaTime;
    }

    /// <summary>
    /// The allowed next headings for each last heading: the same one plus its two perpendiculars,
    /// never the reverse. Rows are indexed by (int)lastAddedDirection, so this relies on the enum
    /// ordering Up, Right, Down, Left, the same order as DirectionMap.
    /// </summary>
    List<List<UnitDirection>> unitDirectionMap = new List<List<UnitDirection>>()
    {
        new List<UnitDirection>(){UnitDirection.Up, UnitDirection.Right, UnitDirection.Left},
        new List<UnitDirection>(){UnitDirection.Right, UnitDirection.Up, UnitDirection.Down},
        new List<UnitDirection>(){UnitDirection.Down, UnitDirection.Right, UnitDirection.Left},
        new List<UnitDirection>(){UnitDirection.Left, UnitDirection.Up, UnitDirection.Down},
    };

    protected List<Vector2> DirectionMap = new List<Vector2>()
    {
        CardinalDirection.Up,
        CardinalDirection.Right,
        CardinalDirection.Down,
        CardinalDirection.Left,
    };

    /// <summary>
    /// Repeating the current heading is ignored. A 180-degree turn is replaced by a fixed
    /// perpendicular: Left after Right becomes Down, Right after Left becomes Up, Up after Down
    /// becomes Right, and Down after Up becomes Left.
    /// </summary>
    private void ChooseDirection(UnitDirection direction)
    {
        if (direction != lastAddedDirection)
        {
            if (direction == UnitDirection.Left)
            {
                if (lastAddedDirection != UnitDirection.Right)
                    AddDirection(direction);
                else
                    AddDirection(UnitDirection.Down);
            }
            else if (direction == UnitDirection.Right)
            {
                if (lastAddedDirection != UnitDirection.Left)
                    AddDirection(direction);
                else
                    AddDirection(UnitDirection.Up);
            }
            else if (direction == UnitDirection.Up)
            {
                if (lastAddedDirection != UnitDirection.Down)
                    AddDirection(direction);
                else
                    AddDirection(UnitDirection.Right);
            }
            else if (direction == UnitDirection.Down)
            {
                if (lastAddedDirection != UnitDirection.Up)
                    AddDirection(direction);
                else
                    AddDirection(UnitDirection.Left);
            }
        }
    }

    /// <summary>
    /// Two-slot buffer reused by SetEnemyHitBoxes, so each ray reports at most two hits.
    /// </summary>
    private RaycastHit2D[] hits = new RaycastHit2D[2];

    /// <summary>
    /// Tries to lay a straight tail segment of _score length in a random allowed heading and
    /// returns whether it did. Each heading that fails is removed, so all three candidates are
    /// tried at most once each.
    /// </summary>
    public bool DistributeScore(int _score)
    {
        _dir = unitDirectionMap[(int) lastAddedDirection].ToList();
        for (int i = 0; i < 3; i++)
        {
            var r = Random.Range(0, _dir.Count);
            Vector3 v = DirectionMap[(int) _dir[r]];
            // The ray starts one width ahead of the head, so the head's own collider is not hit,
            // and it tests the Tail and CameraEdge layers at depth 0 only.
            tempRay = Physics2D.Raycast(transform.position + v * width, v, _score,
                (1 << GameLayers.Tail.Value) | (1 << GameLayers.CameraEdge.Value), 0, 0);

            // A heading is accepted only if the ray hits nothing, the end point stays inside the
            // living area, and this character is farther than CharacterCheckRadius from
            // characters[0].
            if (tempRay.collider == null &&
                GameManager.Instance.IsInsideLivingArea(transform.localPosition + v * _score) &&
                DistanceCalculate(transform.localPosition, GameManager.Instance.characters[0].transform.localPosition) >
                Values.Instance.CharacterCheckRadius)
            {
                AddTail(_score, _dir[r]);
                return true;
            }

            _dir.RemoveAt(r);
        }

        return false;
    }

    /// <summary>
    /// Follow steering turns on when the area status becomes Danger and off when it becomes Inside;
    /// other statuses leave it as it was.
    /// </summary>
    protected override void ChangeAreaStatus(UnitAreaStatus status)
    {
        base.ChangeAreaStatus(status);
        if (this.areaStatus == UnitAreaStatus.Danger && !this.aimFollow.enabled)
        {
            this.aimFollow.enabled = true;
        }
        else if (this.areaStatus == UnitAreaStatus.Inside && this.aimFollow.enabled)
        {
            this.aimFollow.enabled = false;
        }
    }

    /// <summary>
    /// Buffer of 20, matching the slot count SetTargetCollectibles writes into
    /// aimInterest.GameObjects, so that list needs at least 20 entries.
    /// </summary>
    Collider2D[] _collectibles = new Collider2D[20];

    List<Vector2> _directions = new List<Vector2>();

    /// <summary>
    /// True means the next IsEvade change to expect is to true; Update flips it after each SetEvade
    /// call.
    /// </summary>
    private bool isEvadeSet = true;

    /// <summary>
    /// For each ray, the first tail hit that is not this character's own edgeCollider gets a hit
    /// box, which places a danger point for aimDanger to avoid. A ray that hits nothing, or hits
    /// only its own edge, sends the box back to the parking point.
    /// </summary>
    private void SetEnemyHitBoxes()
    {
        var pos = transform.localPosition;
        for (int i = 0; i < hitBoxes.Length; i++)
        {
            enemyCount = Physics2D.RaycastNonAlloc(pos, degs[i], hits,
                this.aimDanger.RadiusSteeringBehaviour.OuterRadius, 1 << GameLayers.Tail.Value);
            // The buffer holds two entries, so this caps the loop at the number of hits that were
            // stored.
            int length = enemyCount > 1 ? 2 : enemyCount;

            if (0 < length)
            {
                for (int j = 0; j < length; j++)
                {
                    if (hits[j].collider != null && hits[j].collider != edgeCollider)
                    {
                        hitBoxes[i].transform.localPosition = hits[j].point;
                        break;
                    }
                    else
                    {
                        hitBoxes[i].transform.localPosition = initialHitBoxPos;
                    }
                }
            }
            else
            {
                hitBoxes[i].transform.localPosition = initialHitBoxPos;
            }
        }
    }

    void SetEvade(bool active)
    {
        EvadeFromPlayer.enabled = active;
    }


    private void SetTargetCollectibles()
    {
        collectibleCount = Physics2D.OverlapCircleNonAlloc(this.transform.localPosition,
            this.aimInterest.RadiusSteeringBehaviour.OuterRadius, _collectibles, 1 << GameLayers.Collectible.Value);
        // Slots beyond this frame's hits are cleared first, so collectibles left over from an
        // earlier frame stop attracting the character.
        for (var i = collectibleCount; i < _collectibles.Length; i++)
        {
            this.aimInterest.GameObjects[i] = null;
        }

        for (var j = 0; j < collectibleCount; j++)
        {
            this.aimInterest.GameObjects[j] = _collectibles[j].gameObject;
        }
    }

    private float tempDot;

    /// <summary>
    /// A decided direction with near-zero length, within 1e-6 squared, keeps the current heading
    /// and does not turn toward a random axis.
    /// </summary>
    private void SetDirection(Vector2 targetPosVec)
    {
        if (!Approximately(targetPosVec.sqrMagnitude, 0))
        {
            ChooseDirectionFromVector2(targetPosVec);
            changed = false;
        }
    }

    private bool Approximately(float a, float b)
    {
        return Mathf.Abs(a - b) <= 0.000001;
    }

    /// <summary>
    /// Points follow steering at the origin for two seconds and then switches it off again.
    /// </summary>
    IEnumerator Go2Center()
    {
        isFollow = true;
        aimFollow.enabled = true;
        this.aimFollow.TargetPosition = v2Zero;
        // Realtime waiting is unaffected by Time.timeScale.
        yield return new WaitForSecondsRealtime(2f);
        isFollow = false;
        aimFollow.enabled = false;
    }

    /// <summary>
    /// Resuming sets velocity from the tail-length speed tier; pausing stops the body. In both
    /// cases SetUpdateFreq then shares out the AI budget.
    /// </summary>
    public void CharacterPause(bool _isPause, bool _rankSetup = false)
    {
        isPause = _isPause;
        if (isPause == false)
        {
            if (Values.Instance.ReachMidSpeedScore > this.tailLength)
            {
                // Example for the lowest tier with speeds of 5 and 8 and a ReachMidSpeedScore of
                // 30: the multiplier is 0.1, so a tail of 10 moves at 5 + 1 = 6, or 6.5 with
                // boost, because boost scales only the added part.
                speedMultiplier = (Values.Instance.CharacterMidSpeed - Values.Instance.CharacterInitialSpeed) /
                                  Values.Instance.ReachMidSpeedScore;
            }
            else if (Values.Instance.ReachMaxSpeedScore > this.tailLength)
            {
                speedMultiplier = (Values.Instance.CharacterMaxSpeed - Values.Instance.CharacterMidSpeed) /
                                  Values.Instance.ReachMaxSpeedScore;
            }
            else
            {
                speedMultiplier = (Values.Instance.CharacterMaxSpeed - Values.Instance.CharacterInitialSpeed) /
                                  tailLength;
            }

            // In the top tier the multiplier is (max - initial) / tailLength, so initial +
            // multiplier * tailLength comes to exactly the max speed without boost.
            if (Values.Instance.ReachMidSpeedScore > this.tailLength ||
                this.tailLength >= Values.Instance.ReachMaxSpeedScore)
                this.body2D.velocity = this.moveDirection * (Values.Instance.CharacterInitialSpeed +
                                                             (this.speedMultiplier * this.tailLength *
                                                              (this.boostEnabled ? 1.5f : 1)));
            else
                this.body2D.velocity = this.moveDirection * (Values.Instance.CharacterMidSpeed +
                                                             (this.speedMultiplier * this.tailLength *
                                                              (this.boostEnabled ? 1.5f : 1)));
            // This frequency of 1 holds only until SetUpdateFreq overwrites it, which it does for
            // every active enemy when the leaderboard flag is off, and for this character when it
            // ranks 0 to 2.
            Context.UpdateFrequency = 1f;
            SetUpdateFreq(_rankSetup);
        }
        else
        {
            stopTimer = 0;
            this.body2D.velocity = Vector2.zero;
            Context.UpdateFrequency = 1f;
            SetUpdateFreq(_rankSetup);
        }
    }


    //Normal score values setup runs Whole loop.
    //leader board setup updates part of the game. Rank should be set before use.
    private void SetUpdateFreq(bool leaderBoardSetup = false)
    {
        int totalFreq = Values.Instance.AiTotalUpdateFreq;

        if (!leaderBoardSetup)
        {
            int activeChar = GameManager.Instance.ActiveEnemies.Count;

            if (activeChar > 0)
            {
                // Integer split with the remainder given to the last enemy, so the total is kept:
                // 60 over 7 enemies gives six of them 8 and the last one 12.
                int freqPerEnemy = totalFreq / activeChar;
                for (int i = 0; i < activeChar; i++)
                {
                    if (i != activeChar - 1)
                    {
                        GameManager.Instance.ActiveEnemies[i].Context.UpdateFrequency = freqPerEnemy;
                        totalFreq -= freqPerEnemy;
                    }
                    else
                    {
                        GameManager.Instance.ActiveEnemies[i].Context.UpdateFrequency = totalFreq;
                    }
                }
            }
        }
        else if (rank >= 0 && rank < 3)  //  3 = number of in leader board characters
        {
            // With the leaderboard flag, only ranks 0 to 2 are unpaused here and get a third of
            // the budget along with a fresh tier velocity; other ranks keep what the caller set.
            isPause = false;
            Context.UpdateFrequency = totalFreq / 3;
            
            if (Values.Instance.ReachMidSpeedScore > this.tailLength)
            {
                speedMultiplier = (Values.Instance.CharacterMidSpeed - Values.Instance.CharacterInitialSpeed) /
                                  Values.Instance.ReachMidSpeedScore;
            }
            else if (Values.Instance.ReachMaxSpeedScore > this.tailLength)
            {
                speedMultiplier = (Values.Instance.CharacterMaxSpeed - Values.Instance.CharacterMidSpeed) /
                                  Values.Instance.ReachMaxSpeedScore;
            }
            else
            {
                speedMultiplier = (Values.Instance.CharacterMaxSpeed - Values.Instance.CharacterInitialSpeed) /
                                  tailLength;
            }

            if (Values.Instance.ReachMidSpeedScore > this.tailLength ||
                this.tailLength >= Values.Instance.ReachMaxSpeedScore)
                this.body2D.velocity = this.moveDirection * (Values.Instance.CharacterInitialSpeed +
                                                             (this.speedMultiplier * this.tailLength *
                                                              (this.boostEnabled ? 1.5f : 1)));
            else
                this.body2D.velocity = this.moveDirection * (Values.Instance.CharacterMidSpeed +
                                                             (this.speedMultiplier * this.tailLength *
                                                              (this.boostEnabled ? 1.5f : 1)));
        }
    }

    /// <summary>
    /// Hit boxes are parked when the tail goes away, so they stop repelling other AIs, and the
    /// character is then registered as dead.
    /// </summary>
    protected override void DisableTail()
    {
        base.DisableTail();

        for (var i = 0; i < this.hitBoxes.Length; i++)
        {
            this.hitBoxes[i].transform.localPosition = this.initialHitBoxPos;
        }

        GameManager.Instance.AddDeadCharacter(this);
    }

    /// <summary>
    /// Turns the dead tail into collectibles, starting at the tail point nearest the player and
    /// going out to the end, then back toward the start, so drops near the player appear first.
    /// tailPositions must be non-empty, because index 0 is read before any check.
    /// </summary>
    protected override IEnumerator GenerateCollectibles()
    {
        int totalCount = 0;
        float closestDist = float.PositiveInfinity;
        Vector3 playerLocalPos = GameManager.Instance.Player.transform.localPosition;
        int closestIndex = 0;
        closestDist = Vector3.Distance(this.tailPositions[0], playerLocalPos);
        for (int i = 1; i < this.tailPositions.Count; i++)
        {
            float dist = Vector3.Distance(this.tailPositions[i], playerLocalPos);
            if (closestDist > dist)
            {
                closestDist = dist;
                closestIndex = i;
            }
        }

        for (int i = closestIndex + 1; i < this.tailPositions.Count; i++)
        {
            totalCount += GenerateCollectibleBetweenPositions(this.tailPositions[i - 1], this.tailPositions[i]);

            // After every batch larger than GenerateCollectibleBatchSize it yields wfef, which
            // spreads a long tail over several frames; the counter carries into the second loop.
            if (totalCount > Values.Instance.GenerateCollectibleBatchSize)
            {
                totalCount = 0;
                yield return wfef;
            }
        }

        for (int i = closestIndex; i >= 1; i--)
        {
            totalCount += GenerateCollectibleBetweenPositions(this.tailPositions[i - 1], this.tailPositions[i]);

            if (totalCount > Values.Instance.GenerateCollectibleBatchSize)
            {
                totalCount = 0;
                yield return wfef;
            }
        }
    }


    /// <summary>
    /// Picks the larger axis, and a tie goes to horizontal. If that axis would reverse the last
    /// heading, the sign of the other axis picks a perpendicular. Unity's Mathf.Sign returns 1 for
    /// zero, so a zero minor axis gives Up or Right. Example: (-3, 1) after Right gives Left, which
    /// reverses, so it becomes Up.
    /// </summary>
    private void ChooseDirectionFromVector2(Vector2 dir)
    {
        var direction = UnitDirection.None;
        bool horizontal = false;

        if (Mathf.Abs(dir.x) >= Mathf.Abs(dir.y))
        {
            horizontal = true;
            if (Mathf.Sign(dir.x) > 0)
            {
                direction = UnitDirection.Right;
            }
            else
            {
                direction = UnitDirection.Left;
            }
        }
        else if (Mathf.Abs(dir.x) < Mathf.Abs(dir.y))
        {
            if (Mathf.Sign(dir.y) > 0)
            {
                direction = UnitDirection.Up;
            }
            else
            {
                direction = UnitDirection.Down;
            }
        }

        if (horizontal)
        {
            if ((direction == UnitDirection.Right && lastAddedDirection == UnitDirection.Left) ||
                (direction == UnitDirection.Left && lastAddedDirection == UnitDirection.Right))
            {
                if (Mathf.Sign(dir.y) > 0)
                {
                    ChooseDirection(UnitDirection.Up);
                }
                else
                {
                    ChooseDirection(UnitDirection.Down);
                }

                return;
            }
        }
        else
        {
            if ((direction == UnitDirection.Up && lastAddedDirection == UnitDirection.Down) ||
                (direction == UnitDirection.Down && lastAddedDirection == UnitDirection.Up))
            {
                if (Mathf.Sign(dir.x) > 0)
                {
                    ChooseDirection(UnitDirection.Right);
                }
                else
                {
                    ChooseDirection(UnitDirection.Left);
                }

                return;
            }
        }

        ChooseDirection(direction);
    }


    /// <summary>
    /// Plain 2D Euclidean distance that ignores z.
    /// </summary>
    public float DistanceCalculate(Vector3 v1, Vector3 v2)
    {
        float diffX = Mathf.Pow(v2.x - v1.x, 2);
        float diffY = Mathf.Pow(v2.y - v1.y, 2);
        return (Mathf.Abs(Mathf.Sqrt(diffX + diffY)));
    }

    /// <summary>
    /// Degrees in the range -180 to 180, measured from the positive x axis.
    /// </summary>
    public static float AngleRotation(Vector2 v)
    {
        return Mathf.Rad2Deg * Mathf.Atan2(v.y, v.x);
    }

    /// <summary>
    /// Returns the angle in degrees of a vector2 direction
    /// </summary>
    public static float Angle(Vector2 p_vector2)
    {
        // Negative y maps to the range 180 to 360: (0,-1) gives atan2 of -90, and 360 - 90 = 270.
        if (p_vector2.y < 0)
            return 360 - Mathf.Atan2(p_vector2.y, p_vector2.x) * Mathf.Rad2Deg * -1;
        else
            return Mathf.Atan2(p_vector2.y, p_vector2.x) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Generates vector2 direction from float degree
    /// </summary>
    public static Vector2 Angle(float degree)
    {
        return new Vector2(Mathf.Cos(degree * Mathf.Deg2Rad), Mathf.Sin(degree * Mathf.Deg2Rad));
    }

    /// <summary>
    /// After half a second it adds 5 to TailLength, but only if the character is still paused.
    /// </summary>
    private IEnumerator AddPoint()
    {
        yield return new WaitForSeconds(.5f);
        if (isPause)
        {
            TailLength += 5;
        }
    }
}
