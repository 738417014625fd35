/*
 * Serializable holders for skin data: the four sprites drawn for one skin, and an array of skin
 * objects.
 */
using System;
using UnityEngine;

[Serializable]
public struct SkinSprites {
    public Sprite headSprite;
    public Sprite headMaskSprite;
    public Sprite tailSprite;
    public Sprite collectibleSprite;
}

[Serializable]
public struct SkinStore {
    public SkinObject[] skinObjects;
}
