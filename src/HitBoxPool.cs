/*
 * A singleton pool that pre-creates hit boxes off-screen and hands them out from a queue.
 * GameManager.Start calls Initialize after the AI list exists; GetHitBox returns null once the
 * queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HitBoxPool : MonoBehaviour
{
    private static HitBoxPool instance;

    public static HitBoxPool Instance { get { return instance; } }

    public HitBox hitBoxPrefab;

    private Queue<HitBox> hitBoxes;
    private HitBox tempHitBox;
    private Vector3 initialPos;
    private int maxHitBoxCount;
    private int count = 0;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        hitBoxes = new Queue<HitBox>();

        // New boxes are parked far outside the play area until they are used.
        initialPos = new Vector3(-5000, -5000, 0);
    }

    public void Initialize()
    {
        // The size comes from AIHitBoxCount per AI character; for example, 4 boxes and 20 AI
        // characters give 80.
        maxHitBoxCount = Values.Instance.AIHitBoxCount * GameManager.Instance.aiCharacters.Length;
        for (int i = 0; i < maxHitBoxCount; i++)
        {
            hitBoxes.Enqueue(CreateHitBox());
        }
    }

    private HitBox CreateHitBox()
    {
        // Never creates more than maxHitBoxCount boxes; past that limit it returns null.
        if (count < maxHitBoxCount)
        {
            count++;
            tempHitBox = Instantiate(hitBoxPrefab, initialPos, Quaternion.identity, transform);
        }
        else
        {
            tempHitBox = null;
        }
        return tempHitBox;
    }

    public HitBox GetHitBox()
    {
        if (hitBoxes.Count > 0)
            return hitBoxes.Dequeue();
        else
            return null;
    }
}
