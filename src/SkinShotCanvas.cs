/*
 * Shows a skin's tail and head sprites by looking the skin up in the skin store; skinIndex must be
 * a valid index into that list.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinShotCanvas : MonoBehaviour
{
    public Image tailImage;
    public Image headImage;

    public void SetSkin(int skinIndex)
    {
        SkinObject skinObject = SkinStoreManager.Instance.SkinStore.skinObjects[skinIndex];

        tailImage.sprite = skinObject.skinSprites.tailSprite;
        headImage.sprite = skinObject.skinSprites.headSprite;

    }
}
