/*
 * Serializable skin description whose unlocked state lives in PlayerPrefs under a key built from
 * its name.
 */
using UnityEngine;

[System.Serializable]
public struct SkinObject {
    public string name;
    public SkinType skinType;
    public SkinCondition skinCondition;
    public SkinPlatform skinPlatform;
    public int limit;
    public double watchAgainHourLimit;
    public SkinSprites skinSprites;
    public bool onlyForMobile;

    private string tag;

    /// <summary>
    /// Built lazily as "Skin_" plus the name, so two skins with the same name share one opened
    /// flag.
    /// </summary>
    public string openedTag {
        get {
            if(string.IsNullOrEmpty(tag)) {
                tag = string.Format("Skin_{0}", name);
            }

            return tag;
        }
    }

    public void SetOpenStatus(bool val) {
        PlayerPrefs.SetInt(openedTag, (val) ? 1 : 0);
    }

    /// <summary>
    /// True only when the stored value is exactly 1, so a missing key reads as locked.
    /// </summary>
    public bool Opened {
        get { return PlayerPrefs.GetInt(openedTag, 0) == 1; }
    }
}
