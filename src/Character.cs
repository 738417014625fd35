/*
 * Drives one snake-like character on a 2D field: a Rigidbody2D head moves in one of four cardinal
 * directions, while a LineRenderer and an EdgeCollider2D draw and collide the body through a list
 * of corner points. Points collected turn into length through AddPoint, and that length sets
 * speed, head scale and tail width. LateUpdate trims the corner list back to that length after
 * Update has moved the head. Queued turns are applied only once the head is more than one tail
 * width past the previous corner. Initialize runs before Born, and Finalize or FinalizeImmediate
 * end a life by turning physics off and, through DisableTail, hiding the parent object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D), typeof(Rigidbody2D))]
public class Character : MonoBehaviour
{
    [SerializeField] protected Rigidbody2D body2D;
    [SerializeField] protected CircleCollider2D collider;
    [SerializeField] protected SpriteRenderer spriteRenderer;

    public SpriteRenderer SpriteRenderer { get { return spriteRenderer; } }

    public TextMesh nameText;
    public TextMesh scoreText;

    public LineRenderer tailRenderer;
    public EdgeCollider2D edgeCollider;

    /// <summary>
    /// Corner points of the tail, with index 0 at the far end and the last entry at the head;
    /// SetTailPositions keeps tailRenderer.positionCount equal to its count, so the two index the
    /// same point.
    /// </summary>
    protected List<Vector3> tailPositions;

    protected int index;
    public int Index { get { return index; } }
    protected bool alive;
    public bool Alive { get { return alive; } }
    public Vector2 Position { get { return body2D.position; } }
    protected Vector2 moveDirection;
    protected int tailLength;
    public int TailLength { get { return tailLength; } protected set { tailLength = value; } }
    private int score;
    public int Score
    {
        get
        {
            return score;
        }
        protected set
        {
            score = value;

            scoreText.text = score.ToString();
        }
    }
    public int killCount;
    /// <summary>
    /// Set by ChangeDirection so the next Update pins the current corner and starts a new segment;
    /// AddTailPosition clears it, so each turn adds one corner.
    /// </summary>
    protected bool addTail = false;

    protected Vector3 localPosition;

    protected UnitDirection unitDirection;
    public UnitDirection UnitDirection { get { return unitDirection; } }

    /// <summary>
    /// Pending turns, applied front first by Update; AddDirection skips a turn equal to the last
    /// one queued.
    /// </summary>
    protected List<UnitDirection> directions;

    protected Vector3 v3One = new Vector3(1, 1, 1);
    protected Vector2 v2Zero = new Vector2(0, 0);
    protected UnitDirection lastAddedDirection;
    public UnitDirection LastAddedDirection { get { return lastAddedDirection; } }
    /// <summary>
    /// Head position at the last turn; the next queued turn waits until the head is more than width
    /// away from it, which keeps corners at least one tail width apart.
    /// </summary>
    protected Vector3 changedPosition;

    /// <summary>
    /// Head scale set by AddTailLength; Update also uses it as the unit for the pickup radii.
    /// </summary>
    protected float scale;

    protected float boostTime;
    protected bool boostEnabled = false;

    private bool initialized = false;
    protected Collider2D[] collectibles = new Collider2D[10];
    protected float initialScale;
    protected float speedMultiplier;
    /// <summary>
    /// EnablePhysics writes these two points into the edge collider, and they stay there until the
    /// next SetTailPositions call replaces them.
    /// </summary>
    protected Vector2[] initialTailColliderPositions = new Vector2[2] { Vector2.one * 1000, Vector2.one * 1001 };
    protected SkinObject skinObject;
    public SkinObject SkinObject
    {
        get
        {
            return skinObject;
        }
    }
    public int rank = -1;
    public Animator Crown;
    /// <summary>
    /// True while the crown is shown for rank 0, so the appear and disappear clips start once per
    /// change rather than every frame.
    /// </summary>
    protected bool crownChange;
    protected UnitAreaStatus areaStatus;
    protected Coroutine dangerZoneRoutine;
    private float headSizeMultiplier;

    protected void Awake()
    {
        // Initialize may already have run; otherwise the index comes from the parent's place among
        // its siblings, so this component needs a parent transform.
        if (!initialized)
        {
            Initialize(transform.parent.GetSiblingIndex());
        }
    }

    public virtual void Initialize(int index)
    {
        this.index = index;

        tailPositions = new List<Vector3>();
        directions = new List<UnitDirection>();

        // Dynamic with no gravity, so the head moves only by the velocity Update sets each frame.
        body2D.bodyType = RigidbodyType2D.Dynamic;
        body2D.gravityScale = 0;
        body2D.angularDrag = 0;

        // Tail at sorting order 2 and both labels at 4, so the name and score draw over the tail.
        tailRenderer.sortingOrder = 2;
        nameText.GetComponent<Renderer>().sortingOrder = 4;
        scoreText.GetComponent<Renderer>().sortingOrder = 4;
        
        unitDirection = UnitDirection.Up;
        initialScale = Values.Instance.CharacterInitialScale;

        initialized = true;
    }

    protected float width;
    public virtual void Born(string name, int skinIndex, Vector3 position, UnitDirection direction, int tailLength, int killCount)
    {
        this.name = nameText.text = name;
        initialScale = Values.Instance.CharacterInitialScale;
        tailRenderer.startWidth = Values.Instance.CharacterInitialWidth;
        tailRenderer.endWidth = Values.Instance.CharacterInitialWidth;

        // Keeps the head from triggering on its own tail.
        Physics2D.IgnoreCollision(collider, edgeCollider);

        transform.localPosition = position;

        // Both are reset before AddPoint so the start length comes out exactly: with
        // PointPerLength 10 and tailLength 5, Score becomes 50 and TailLength 50 / 10 = 5, which
        // also sets the head scale.
        TailLength = 0;
        Score = 0;

        this.killCount = killCount;

        AddPoint(tailLength * Values.Instance.PointPerLength);
        directions.Clear();
        // Seeds the corners with the spawn point; the list must be empty here, as Initialize and
        // DisableTail leave it.
        AddTailPosition(position);

        rank = -1;

        Color color = Color.white;
        spriteRenderer.color = tailRenderer.startColor = tailRenderer.endColor = color;

        color = nameText.color;
        color.a = 1;
        nameText.color = scoreText.color = color;

        nameText.transform.localScale = scoreText.transform.localScale = Vector3.one;
        this.moveDirection = Vector2.zero;

        // The start direction is also queued, so Update later applies it through ChangeDirection,
        // which sets the head sprite's rotation as well.
        if (direction != UnitDirection.None)
        {
            directions.Add(direction);
        }
        this.lastAddedDirection = direction;

        if (direction == UnitDirection.Left)
        {
            this.moveDirection = CardinalDirection.Left;
        }
        else if (direction == UnitDirection.Right)
        {
            this.moveDirection = CardinalDirection.Right;
        }
        else if (direction == UnitDirection.Up)
        {
            this.moveDirection = CardinalDirection.Up;
        }
        else if (direction == UnitDirection.Down)
        {
            this.moveDirection = CardinalDirection.Down;
        }

        skinObject = SkinStoreManager.Instance.SkinStore.skinObjects[skinIndex];
        spriteRenderer.sprite = skinObject.skinSprites.headSprite;
        tailRenderer.material.mainTexture = skinObject.skinSprites.tailSprite.texture;
        spriteRenderer.color = Color.white;

        EnablePhysics();

        // Set last; Update and LateUpdate do nothing until it is true.
        alive = true;
    }

    public virtual void Finalize()
    {
        // A second call does nothing; pellets are dropped along the tail while the head fades and
        // grows for one second, after which DisableTail hides the parent.
        if (alive)
        {
            alive = false;
            crownChange = false;
            DisablePhysics();

            StartCoroutine(GenerateCollectibles());

            Crown.gameObject.SetActive(false);
            StartCoroutine(DieOverSeconds(1f, DisableTail));
        }
    }

    public virtual void FinalizeImmediate()
    {
        // Same teardown with no fade and no pellet drop.
        if (alive)
        {
            alive = false;
            crownChange = false;
            Crown.gameObject.SetActive(false);
            DisablePhysics();
            DisableTail();
        }
    }

    protected virtual void Update()
    {
        localPosition = transform.localPosition;

        if (Alive)
        {
            // Rank 0 shows the crown and any rank above 0 hides it after the 0.33 second disappear
            // clip; the -1 set in Born matches neither branch, so the crown keeps its current
            // state.
            if (rank == 0 && !crownChange)
            {
                // A hide still pending from a short drop in rank must not take the crown away.
                CancelInvoke("DisappearCrown");
                crownChange = true;
                Crown.gameObject.SetActive(true);
                Crown.Play("CrownAppearanceAnim");
            }
            else if (rank > 0 && crownChange)
            {
                crownChange = false;
                Crown.Play("CrownDisappearAnim");
                Invoke("DisappearCrown", 0.33f);
            }

            // A queued turn is applied only after the head has moved more than one tail width from
            // the last turn point.
            if (directions.Count > 0 && Vector3.Distance(localPosition, changedPosition) > width )
            {
                ChangeDirection(directions[0]);
                directions.RemoveAt(0);
            }

            // A pending turn pins the old last point at the head and appends a new one that
            // follows the head from here on.
            if (addTail)
            {
                tailPositions[tailRenderer.positionCount - 1] = localPosition;
                AddTailPosition(localPosition);
            }

            // The last point always tracks the head, which is how the newest segment grows between
            // turns.
            tailPositions[tailRenderer.positionCount - 1] = localPosition;

            tailRenderer.SetPosition(tailRenderer.positionCount - 1, localPosition);

            // Speed has three length bands. Below ReachMidSpeedScore it climbs from
            // CharacterInitialSpeed by (mid - initial) / ReachMidSpeedScore per unit: with initial
            // 4, mid 14 and threshold 5, a length of 3 gives 4 + 2 * 3 = 10. Between the
            // thresholds the slope is (max - mid) / ReachMaxSpeedScore. From ReachMaxSpeedScore up
            // the slope is (max - initial) / tailLength, so length cancels and unboosted speed
            // equals CharacterMaxSpeed.
            if (Values.Instance.ReachMidSpeedScore > tailLength)
            {
                speedMultiplier = (Values.Instance.CharacterMidSpeed - Values.Instance.CharacterInitialSpeed) / (Values.Instance.ReachMidSpeedScore);
            }
            else
            {
                if (Values.Instance.ReachMaxSpeedScore > tailLength)
                {
                    speedMultiplier = (Values.Instance.CharacterMaxSpeed - Values.Instance.CharacterMidSpeed) / (Values.Instance.ReachMaxSpeedScore);
                }
                else
                {
                    speedMultiplier = (Values.Instance.CharacterMaxSpeed - Values.Instance.CharacterInitialSpeed) / tailLength;
                }
                
            }

           
            // The first and third bands start from the initial speed and the middle one from the
            // mid speed; boost multiplies only the length-dependent part by 1.5.
            if (Values.Instance.ReachMidSpeedScore > tailLength || tailLength >= Values.Instance.ReachMaxSpeedScore)
            {
                body2D.velocity = moveDirection * (Values.Instance.CharacterInitialSpeed + (speedMultiplier * tailLength * (boostEnabled ? 1.5f : 1)));
            }
            else
            {
                body2D.velocity = moveDirection * (Values.Instance.CharacterMidSpeed + (speedMultiplier * tailLength * (boostEnabled ? 1.5f : 1)));
            }

            // Shifts the search point a third of a unit ahead of the head along the direction of
            // travel.
            localPosition.x += moveDirection.x / 3f;
            localPosition.y += moveDirection.y / 3f;

            // Only the Collectible layer is searched, and at most 10 hits fit in the buffer, so extra
            // pellets in range wait for a later frame.
            int count = Physics2D.OverlapCircleNonAlloc(localPosition, 3 * scale, collectibles, 1 << GameLayers.Collectible.Value);
            if (count > 0)
            {
                Collectible collectible;
                float magnitude = body2D.velocity.magnitude;
                for (int i = 0; i < count; i++)
                {
                    collectible = collectibles[i].GetComponent<Collectible>();
                    // Pellets within .75 * scale are eaten; the rest of the 3 * scale circle are
                    // pulled toward the head at twice its current speed.
                    if (Vector3.Distance(localPosition, collectible.transform.localPosition) > .75f * scale)
                    {
                        collectible.GotoPosition(localPosition, magnitude);
                        continue;
                    }

                    // Points go through AddPoint so length, scale and speed follow, and the pellet
                    // goes back to the pool.
                    AddPoint(collectible.Point);
                    CollectiblePool.Instance.ReturnCollectible(collectible);
                }
            }

            // Danger is tested first, so the Warning band exists only where AreaEdge is smaller
            // than WarninigEdge.
            if (Mathf.Abs(localPosition.x) > GameManager.Instance.WarninigEdge || Mathf.Abs(localPosition.y) > GameManager.Instance.WarninigEdge)
            {
                ChangeAreaStatus(UnitAreaStatus.Danger);
            }
            else if (Mathf.Abs(localPosition.x) > GameManager.Instance.AreaEdge || Mathf.Abs(localPosition.y) > GameManager.Instance.AreaEdge)
            {
                ChangeAreaStatus(UnitAreaStatus.Warning);
            }
            else
            {
                ChangeAreaStatus(UnitAreaStatus.Inside);
            }
        }
    }

    private void DisappearCrown()
    {
        Crown.gameObject.SetActive(false);
    }

    /// <summary>
    /// Jumps the head forward by _tailLength in direction _dir from the last corner and raises
    /// Score to match; the (int) cast applies to _tailLength before the multiply. Score is set
    /// directly, so TailLength catches up only at the next AddPoint, which turns the new Score into
    /// length.
    /// </summary>
    protected void AddTail(float _tailLength, UnitDirection _dir)
    {
        Score += (int)_tailLength * Values.Instance.PointPerLength;

        Vector3 localPos = transform.localPosition;

        // When turning, the current last point is pinned at the head first so the old segment
        // keeps its end.
        if (_dir != unitDirection)
        {
            tailPositions[tailRenderer.positionCount - 1] = localPos;
            tailRenderer.SetPosition(tailRenderer.positionCount - 1, localPos);
        }

        ChangeDirection(_dir);

        lastAddedDirection = _dir;

        // Earlier queued turns are dropped and only _dir is queued again.
        directions.Clear();
        directions.Add(_dir);

        Vector3 addition;

        addition = moveDirection * _tailLength;

        if (tailPositions.Count > 0)
        {
            Vector3 lastPosition = tailPositions[tailPositions.Count - 1];
            transform.localPosition = lastPosition + addition;

            AddTailPosition(lastPosition + addition);
            ChangeTailScale(tailLength);
        }
    }

    /// <summary>
    /// Acts only on a change: leaving Danger stops its countdown, and entering Danger starts a new
    /// three-second real-time one that ends in GameManager.DieProgress.
    /// </summary>
    protected virtual void ChangeAreaStatus(UnitAreaStatus status)
    {
        if (areaStatus != status)
        {
            if (areaStatus == UnitAreaStatus.Danger)
            {
                StopCoroutine(dangerZoneRoutine);
            }
            areaStatus = status;
            if (areaStatus == UnitAreaStatus.Danger)
            {
                dangerZoneRoutine = StartCoroutine(DangerZoneCountDown(3));
            }
        }
    }

    protected void EnablePhysics()
    {
        body2D.simulated = true;
        collider.enabled = true;
        edgeCollider.enabled = true;
        edgeCollider.points = initialTailColliderPositions;
    }

    protected void DisablePhysics()
    {
        body2D.simulated = false;
        edgeCollider.enabled = false;
        collider.enabled = false;
    }

    /// <summary>
    /// Compares with the last queued direction, not the current one, so a run of identical inputs
    /// queues one turn.
    /// </summary>
    protected void AddDirection(UnitDirection dir)
    {
        if (lastAddedDirection != dir)
        {
            directions.Add(dir);
            lastAddedDirection = dir;
        }
    }

    /// <summary>
    /// Each of the four directions sets the move vector and a fixed head sprite rotation; any other
    /// value, such as None, leaves both as they were but still records the turn point and flags a
    /// new corner.
    /// </summary>
    protected void ChangeDirection(UnitDirection direction)
    {
        if (direction == UnitDirection.Left)
        {
            moveDirection = CardinalDirection.Left;
            spriteRenderer.transform.localEulerAngles = new Vector3(0, 0, 45);
        }
        else if (direction == UnitDirection.Right)
        {
            moveDirection = CardinalDirection.Right;
            spriteRenderer.transform.localEulerAngles = new Vector3(0, 0, -135);
        }
        else if (direction == UnitDirection.Up)
        {
            moveDirection = CardinalDirection.Up;
            spriteRenderer.transform.localEulerAngles = new Vector3(0, 0, -45);
        }
        else if (direction == UnitDirection.Down)
        {
            moveDirection = CardinalDirection.Down;
            spriteRenderer.transform.localEulerAngles = new Vector3(0, 0, 135);
        }

        unitDirection = direction;

        changedPosition = transform.localPosition;
        addTail = true;
    }

    /// <summary>
    /// Runs after Update has moved the last point, so trimming and width use this frame's head
    /// position.
    /// </summary>
    protected virtual void LateUpdate()
    {
        if (Alive)
        {
            ManageTailLength(tailLength);

            ChangeTailScale(tailLength);
        }
    }

    protected void SetBoost(bool boost)
    {
        // Boost holds only while the tail is longer than CharacterLength, and the check is redone
        // on each call.
        if (boost && tailLength > Values.Instance.CharacterLength)
        {
            boostEnabled = true;
        }
        else
        {
            boostEnabled = false;
        }
    }

    protected virtual void OnTriggerEnter2D(Collider2D col)
    {
        // On a head-to-head hit the enemy goes first when its tail is longer; otherwise, ties
        // included, this character goes first.
        if (col.CompareTag("Character"))
        {
            Character enemy = col.GetComponent<Character>();
            if (enemy.TailLength > this.TailLength)
            {
                GameManager.Instance.AddCharacter2DeadList(enemy, this, CharacterCollisionPoint.Head);
            }
            else
            {
                GameManager.Instance.AddCharacter2DeadList(this, enemy, CharacterCollisionPoint.Head);
            }
        }
        else if (col.CompareTag("Tail"))
        {
            // Any other tail sends its owner first and this head second, only while this character
            // is alive.
            Character tailsOwner = col.GetComponent<TailCollider>().Owner;

            if (Alive)
            {
                GameManager.Instance.AddCharacter2DeadList(tailsOwner, this, CharacterCollisionPoint.Tail);
            }

        }
    }

    /// <summary>
    /// Each frame lerps from the previous alpha and scale rather than the start values, so fade and
    /// growth run ahead of a straight line and scale approaches three times its start. Labels are
    /// scaled by 1 / x scale, which keeps their world size for the uniform scale AddTailLength
    /// sets. onComplete runs once the time is up.
    /// </summary>
    IEnumerator DieOverSeconds(float seconds, System.Action onComplete)
    {
        float elapsedTime = 0;
        float alpha = 1;
        Color color = Color.white;

        Vector3 endScale = transform.localScale * 3;
        Crown.gameObject.SetActive(false);

        while (elapsedTime <= seconds)
        {
            alpha = Mathf.Lerp(alpha, 0, elapsedTime / seconds);
            color = spriteRenderer.color; color.a = alpha;
            spriteRenderer.color = tailRenderer.startColor = tailRenderer.endColor = color;

            color = nameText.color; color.a = alpha;
            nameText.color = scoreText.color = color;

            transform.localScale = Vector3.Lerp(transform.localScale, endScale, elapsedTime / seconds);
            nameText.transform.localScale = scoreText.transform.localScale = Vector3.one / transform.localScale.x;

            elapsedTime += Time.deltaTime;

            yield return wfef;
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    protected WaitForEndOfFrame wfef = new WaitForEndOfFrame();
    /// <summary>
    /// Waits in real time, so changes to the time scale do not stretch the countdown.
    /// </summary>
    protected virtual IEnumerator DangerZoneCountDown(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        GameManager.Instance.DieProgress(this);
    }

    /// <summary>
    /// Stops every coroutine on this component, including the danger countdown, then empties the
    /// corners that the next Born needs empty and hides the parent object.
    /// </summary>
    protected virtual void DisableTail()
    {
        StopAllCoroutines();

        tailPositions.Clear();
        SetTailPositions();
        transform.parent.gameObject.SetActive(false);
    }

    protected void AddTailPosition(Vector3 position)
    {
        addTail = false;
        tailPositions.Add(position);

        SetTailPositions();
    }

    /// <summary>
    /// Sums the corner-to-corner distances and truncates: segments of 2.5 and 3.7 give 6.
    /// </summary>
    public int GetTailLength()
    {
        float length = 0;
        for (int i = 1; i < tailPositions.Count; i++)
        {
            length += Vector3.Distance(tailPositions[i - 1], tailPositions[i]);
        }
        return (int)length;
    }

    /// <summary>
    /// Length is the integer quotient of Score by PointPerLength, so only whole units count: with
    /// PointPerLength 10, going from 48 to 53 points lifts length from 4 to 5 and adds one unit.
    /// </summary>
    protected void AddPoint(int amount)
    {
        Score += amount;
        int length = Score / Values.Instance.PointPerLength;
        if (TailLength != length)
        {
            AddTailLength(length - TailLength);
        }
    }

    /// <summary>
    /// Head scale rises from initialScale by (CharacterMaxSize - initialScale) / ReachMaxSizeScore
    /// per unit: with initial 1, max 3 and threshold 20, length 10 gives 1 + 0.1 * 10 = 2. At or
    /// past the threshold the slope is (max - initial) / tailLength, so scale equals
    /// CharacterMaxSize.
    /// </summary>
    private void AddTailLength(int amount)
    {
        TailLength += amount;
        
        if (Values.Instance.ReachMaxSizeScore > tailLength)
        {
            headSizeMultiplier = ((Values.Instance.CharacterMaxSize - initialScale) / (Values.Instance.ReachMaxSizeScore));
        }
        else
        {
            headSizeMultiplier = ((Values.Instance.CharacterMaxSize - initialScale) / (tailLength));
        }
       
        scale = initialScale + (headSizeMultiplier * tailLength);
        transform.localScale = v3One * scale;
    }

    /// <summary>
    /// Trims the oldest part of the tail so the segments add up to length. Walking from the head
    /// back, each segment is taken from the budget until one is longer than what is left; cutIndex
    /// is that segment's head-side point and length the remainder. Example: corners (0,0), (0,10),
    /// (5,10) with length 8: the last segment uses 5, leaving 3; the next is 10, so cutIndex is 1
    /// and (0,0) moves to (0,7), giving 3 + 5 = 8.
    /// </summary>
    protected void ManageTailLength(float length)
    {
        float localDist = length;
        int cutIndex = 0;
        bool trim = false;

        for (int i = tailPositions.Count - 1; i >= 1; i--)
        {
            localDist = length - Vector3.Distance(tailPositions[i], tailPositions[i - 1]);
            if (localDist < 0)
            {
                cutIndex = i;
                trim = true;
                break;
            }
            else
            {
                length = localDist;
            }
        }

        // With two points and budget left over, the single segment is laid again at its own length
        // and no point is removed.
        if (tailPositions.Count == 2 && localDist > 0)
        {
            trim = true;
            cutIndex = 1;
            length = Vector3.Distance(tailPositions[cutIndex], tailPositions[cutIndex - 1]);
        }

        if (trim)
        {
            
            Vector3 lastNodePos = tailPositions[cutIndex - 1];

            // Segments are axis-aligned, so equal x means vertical; the old point is placed length
            // away from cutIndex along that axis, on the side where it already lay.
            if (lastNodePos.x == tailPositions[cutIndex].x)
            {
                if (lastNodePos.y > tailPositions[cutIndex].y)
                {
                    lastNodePos.y = tailPositions[cutIndex].y + length;
                }
                else
                {
                    lastNodePos.y = tailPositions[cutIndex].y - length;
                }
            }
            else
            {
                if (lastNodePos.x > tailPositions[cutIndex].x)
                {
                    lastNodePos.x = tailPositions[cutIndex].x + length;
                }
                else
                {
                    lastNodePos.x = tailPositions[cutIndex].x - length;
                }
            }

            tailPositions[cutIndex - 1] = lastNodePos;

            // Every point older than the moved one is dropped, so it becomes the new tail end.
            for (int i = cutIndex - 2; i >= 0; i--)
            {
                tailPositions.RemoveAt(i);
            }

            SetTailPositions();
        }
    }

    /// <summary>
    /// An EdgeCollider2D needs at least two points, so shorter lists reset it instead; the collider
    /// copy drops z.
    /// </summary>
    protected void SetTailPositions()
    {
        int tailPositionsCount = tailPositions.Count;
        tailRenderer.positionCount = tailPositionsCount;

        for (int i = 0; i < tailPositionsCount; i++)
        {
            tailRenderer.SetPosition(i, tailPositions[i]);
        }

        if (tailPositionsCount > 1)
        {
            Vector2[] points = new Vector2[tailPositionsCount];
            for (int i = 0; i < tailPositionsCount; i++)
            {
                points[i] = tailPositions[i];
            }

            edgeCollider.points = points;
        }
        else
        {
            edgeCollider.Reset();
        }
    }

    /// <summary>
    /// Width follows the head scale pattern, measured in tailLength / PointPerWidth: below
    /// CharacterLengthForMaxWidth it rises linearly from CharacterInitialWidth, and from there on
    /// the slope cancels to give CharacterMaxWidth. The result is also the turn spacing Update
    /// uses, and an edge radius of half the width makes the collider as thick as the drawn line.
    /// </summary>
    protected void ChangeTailScale(float length)
    {
        float widthMultiplier;

        if (Values.Instance.CharacterLengthForMaxWidth > tailLength / Values.Instance.PointPerWidth)
        {
            widthMultiplier = ((Values.Instance.CharacterMaxWidth - Values.Instance.CharacterInitialWidth) / (Values.Instance.CharacterLengthForMaxWidth));
        }
        else
        {
            widthMultiplier = ((Values.Instance.CharacterMaxWidth - Values.Instance.CharacterInitialWidth) / (tailLength / Values.Instance.PointPerWidth));
        }

        width = (Values.Instance.CharacterInitialWidth + (widthMultiplier * (tailLength / Values.Instance.PointPerWidth)));

        tailRenderer.startWidth = width;
        tailRenderer.endWidth = width;
        edgeCollider.edgeRadius = width / 2;
    }

    /// <summary>
    /// Drops pellets along each segment from the head end back, waiting a frame whenever more than
    /// GenerateCollectibleBatchSize pellets have been placed since the last pause, so a long tail
    /// is spread over several frames.
    /// </summary>
    protected virtual IEnumerator GenerateCollectibles()
    {
        int totalCount = 0;
        for (int i = tailPositions.Count - 1; i >= 1; i--)
        {
            totalCount += GenerateCollectibleBetweenPositions(tailPositions[i - 1], tailPositions[i]);
            if (totalCount > Values.Instance.GenerateCollectibleBatchSize)
            {
                totalCount = 0;
                yield return wfef;
            }
        }
    }

    /// <summary>
    /// Places drop spots about two units apart: the count is distance / 2 truncated, at least 1,
    /// and each step is taken before spawning, so spots start one step in and end on posTwo. A
    /// 7-unit segment gives 3 spots about 2.33 apart; a 1.5-unit one gives one spot on posTwo.
    /// Returns spots times PointPerLength, the number of pellets requested.
    /// </summary>
    protected int GenerateCollectibleBetweenPositions(Vector3 posOne, Vector3 posTwo)
    {
        int totalPoint = 0;
        float distance;
        Vector3 difference;
        Vector3 pos;

        difference = posTwo - posOne;
        pos = posOne;

        distance = Vector3.Distance(pos, posTwo);
        int length = 1;
        if ((int)(distance / 2) > 0)
        {
            length = (int)(distance / 2);
        }

        difference.x /= length;
        difference.y /= length;

        for (int i = 0; i < length; i++)
        {
            pos.x += difference.x;
            pos.y += difference.y;

            SpawnCollectible(pos, Values.Instance.PointPerLength);
        }

        totalPoint += length * Values.Instance.PointPerLength;

        return totalPoint;
    }

    Collectible _tempCollectible;
    /// <summary>
    /// Requests amount pellets on one spot; a null from an empty pool is skipped.
    /// </summary>
    protected void SpawnCollectible(Vector3 pos, int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            _tempCollectible = CollectiblePool.Instance.GetCollectible();
            if (_tempCollectible != null)
            {
                _tempCollectible.Initialize(pos, skinObject.skinSprites.collectibleSprite);
            }
        }
    }

    protected enum UnitAreaStatus { Inside, Warning, Danger };
}
