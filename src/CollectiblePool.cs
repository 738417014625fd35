/*
 * Keeps one shared pool of pellets: idle ones wait in a queue parked at (-1000, -1000), and placed
 * ones are tracked in an inside-area set or an outside-area list chosen by their InsideOfArea
 * flag. Start creates the initial stock and starts a loop that tops up the area while it holds
 * fewer than the minimum. GetCollectible hands out an idle pellet, and when none are left it first
 * reclaims up to 100 placed pellets more than 50 units from the camera, outside-area ones first.
 * Returning a pellet removes it from its field collection before queueing it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectiblePool : MonoBehaviour
{
    private static CollectiblePool instance;
    public static CollectiblePool Instance { get { return instance; } }

    public Collectible collectiblePrefab;

    private Queue<Collectible> collectibles;

    private Vector2 v2Zero = new Vector2(0, 0);
    private Vector3 initialPos;

    private int minCollectibleCountInArea;
    private int colCount = 0;
    private int spawnCount;
    private int returnBatchCount = 100;

    private HashSet<Collectible> collectiblesInArea;
    private List<Collectible> collectiblesOutsideOfArea;
    private List<Collectible> returningTemp;

    private void Awake()
    {
        // The first instance becomes the shared one; any later copy destroys its whole object.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        collectibles = new Queue<Collectible>();
        initialPos = new Vector3(-1000, -1000, 0);

        collectiblesInArea = new HashSet<Collectible>();
        collectiblesOutsideOfArea = new List<Collectible>();
        returningTemp = new List<Collectible>(returnBatchCount);

        spawnCount = Values.Instance.InitialCollectibleCount;
        minCollectibleCountInArea = Values.Instance.MinimumCollectibleCountInArea;
        for (int i = 0; i < spawnCount; i++)
        {
            collectibles.Enqueue(CreateCollectible());
        }

        StartCoroutine(SpawnCollectibleRoutine());
    }

    int collectiblesCount;
    int collectiblesInAreaCount;

    private void Update()
    {
        collectiblesCount = collectibles.Count;
        collectiblesInAreaCount = collectiblesInArea.Count;
    }

    public Collectible CreateCollectible()
    {
        colCount++;
        return Instantiate(collectiblePrefab, initialPos, Quaternion.identity, this.transform);
    }

    /// <summary>
    /// Removal goes by the pellet's InsideOfArea flag, so that flag must still match the collection
    /// it was added to.
    /// </summary>
    public void ReturnCollectible(Collectible collectible)
    {
        collectible.rigid.velocity = v2Zero;
        collectible.rigid.position = initialPos;
        RemoveCollectibleFromField(collectible);
        collectibles.Enqueue(collectible);
    }

    Vector3 cameraPosition;
    public Collectible GetCollectible()
    {
        Collectible retVal = null;
        if (collectibles.Count > 0)
        {
            retVal = collectibles.Dequeue();
        }
        else
        {
            // Reclaiming starts only when the queue is empty, and stops once 100 candidates are
            // found.
            int count = 0;
            cameraPosition = FollowingCamera.Instance.transform.localPosition;
            foreach (Collectible col in collectiblesOutsideOfArea)
            {
                if (Vector2.Distance(col.transform.localPosition, cameraPosition) > 50)
                {
                    returningTemp.Add(col);
                    count++;
                }
                if (count == returnBatchCount)
                {
                    break;
                }
            }

            if (count != returnBatchCount)
            {
                foreach (Collectible col in collectiblesInArea)
                {
                    if (Vector2.Distance(col.transform.localPosition, cameraPosition) > 50)
                    {
                        returningTemp.Add(col);
                        count++;
                    }
                    if (count == returnBatchCount)
                    {
                        break;
                    }
                }
            }

            // Candidates are returned after both loops because ReturnCollectible removes them from
            // the collections being enumerated, which foreach does not allow.
            for (int i = 0; i < returningTemp.Count; i++)
            {
                ReturnCollectible(returningTemp[i]);
            }
            returningTemp.Clear();

            // Stays null when no pellet was far enough from the camera; callers check for it.
            if (collectibles.Count > 0)
            {
                retVal = collectibles.Dequeue();
            }
        }
        return retVal;
    }

    IEnumerator SpawnCollectibleRoutine()
    {
        WaitForSeconds spawnInteval = new WaitForSeconds(0.02f);

        while (true)
        {
            yield return spawnInteval;

            // Every 0.02 seconds, while the area is short of the minimum, 20 spawns are tried, and
            // each may find no pellet.
            if (collectiblesInArea.Count < minCollectibleCountInArea)
            {
                int counter = 0;

                while (counter < 20)
                {
                    SpawnCollectible();
                    counter++;
                }
            }
        }
    }

    private void SpawnCollectible()
    {
        Collectible spawn = GetCollectible();
        if (spawn != null)
        {
            spawn.Initialize(GameManager.Instance.GetRandomPosition());
        }
    }

    public void AddColletibleToField(Collectible collectible)
    {
        if (collectible.InsideOfArea)
        {
            collectiblesInArea.Add(collectible);
        }
        else
        {
            collectiblesOutsideOfArea.Add(collectible);
        }
    }

    public void RemoveCollectibleFromField(Collectible collectible)
    {
        if (collectible.InsideOfArea)
        {
            collectiblesInArea.Remove(collectible);
        }
        else
        {
            collectiblesOutsideOfArea.Remove(collectible);
        }
    }
}
