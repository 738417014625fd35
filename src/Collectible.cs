/*
 * A pooled pellet: placement gives it a random push slowed by drag and registers it with the pool,
 * and GotoPosition pulls it toward a head.
 */
using UnityEngine;

public class Collectible : MonoBehaviour
{
    public Rigidbody2D rigid;
    public SpriteRenderer spriteRenderer;
    private int point;
    public int Point { get { return point; } }
    private bool insideOfArea;
    public bool InsideOfArea { get { return insideOfArea; } }

    Vector2 v2Zero = new Vector2(0, 0);

    private void Awake()
    {
        // Size and point value are set once per instance and stay the same across reuse.
        float scale = Random.Range(.75f, 1.1f);
        transform.localScale = new Vector3(scale, scale, scale);
        point = Values.Instance.InitialCollectibleScore;
    }

    public void Initialize(Vector2 position, Sprite sprite = null)
    {
        rigid.position = position;
        rigid.drag = 1;

        if (sprite != null)
        {
            spriteRenderer.sprite = sprite;
        }

        rigid.AddForce(Random.insideUnitCircle * 250);
        // Fixed at placement; it decides which pool collection holds the pellet until it is
        // returned.
        insideOfArea = GameManager.Instance.IsInsideOfMap(position);
        CollectiblePool.Instance.AddColletibleToField(this);
    }

    public void GotoPosition(Vector3 position, float magnitude)
    {
        rigid.drag = 3;
        // Speed is twice the given magnitude, and drag 3 makes it settle quickly once it is no
        // longer pulled.
        rigid.velocity = Direction(position, transform.localPosition) * magnitude * 2;
    }

    Vector2 Direction(Vector2 target, Vector2 origin)
    {
        return new Vector2(target.x - origin.x, target.y - origin.y).normalized;
    }
}
