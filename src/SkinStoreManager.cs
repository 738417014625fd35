/*
 * Scene singleton that holds the serialized skin store and a set of platform and lock sprites, and
 * exposes the store, its skin count and a random index into it.
 */
using UnityEngine;

public class SkinStoreManager : MonoBehaviour {
    private static SkinStoreManager instance;

    public Sprite facebookButtonSprite;
    public Sprite twitterButtonSprite;
    public Sprite youtubeButtonSprite;
    public Sprite instagramButtonSprite;
    public Sprite lockSprite;
    public Sprite videoLockSprite;
    public Sprite facebookLockSprite;
    public Sprite twitterLockSprite;
    public Sprite youtubeLockSprite;
    public Sprite instagramLockSprite;

    [SerializeField]
    private SkinStore skinStore;
    public static SkinStoreManager Instance { get { return instance; } }
    public SkinStore SkinStore { get { return skinStore; } }

    /// <summary>
    /// The first instance to wake becomes the shared one, and any later duplicate destroys its
    /// whole GameObject.
    /// </summary>
    private void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(gameObject);
        }
    }

    public int SkinCount() {
        return skinStore.skinObjects.Length;
    }

    /// <summary>
    /// Integer Random.Range excludes the upper bound, so with 5 skins it returns 0 to 4, and with
    /// an empty array it returns 0.
    /// </summary>
    public int GetRandomSkinIndex() {
        return Random.Range(0, skinStore.skinObjects.Length);
    }
}
