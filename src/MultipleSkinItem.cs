/*
 * Stands for a range of skins on one item: initializing it unlocks every skin from startSkinIndex
 * through endSkinIndex inclusive, and SetItemIndex switches which of them the item shows.
 */
using UnityEngine;

public class MultipleSkinItem : SkinItem {

    public int startSkinIndex;
    [Tooltip ("Item will add this index too")]
    public int endSkinIndex;
    public override void Initialize () {
        for (int i = startSkinIndex; i <= endSkinIndex; i++) {
            SkinStoreManager.Instance.SkinStore.skinObjects[i].SetOpenStatus (true);
        }
        // skinIndex must be set before base.Initialize, which loads skinObject from it.
        if (selected) {
            skinIndex = SkinCollection.Instance.SelectedSkinIndex;
        } else {
            skinIndex = startSkinIndex;
        }
        base.Initialize ();
        itemImage.sprite = skinObject.skinSprites.headSprite;
    }

    public void SetItemIndex (int skinIndex) {
        if (selected) {
            SkinCollection.Instance.SelectedSkinIndex = skinIndex;
        }
        this.skinIndex = skinIndex;
        skinObject = SkinStoreManager.Instance.SkinStore.skinObjects[skinIndex];
        itemImage.sprite = skinObject.skinSprites.headSprite;
    }
}
