using UnityEngine;
using UnityEngine.UI;

public class SkinShotCanvas : MonoBehaviour
{
    public Image tailImage;
    public Image headImage;

    /// <summary>
    /// skinIndex must be a valid index into the skin store's skinObjects array.
    /// </summary>
    public void SetSkin(int skinIndex)
    {
        SkinObject so = SkinStoreManager.Instance.SkinStore.skinObjects[skinIndex];

        tailImage.sprite = so.skinSprites.tailSprite;
        headImage.sprite = so.skinSprites.headSprite;

    }
}
