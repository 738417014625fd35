/*
 * One tab of the skin screen, serialized in the inspector. Its toggle shows or hides a canvas
 * group of skins, and its opened state is kept in PlayerPrefs under a key built from the page
 * type. Initialize wires the toggle and initializes every SkinItem under its container.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public struct SkinPage {

    private bool initialized;
    public SkinPageType pageType;
    public CanvasGroup skinGroup;
    public Transform skinContainer;
    public Toggle toggle;
    public TextMeshProUGUI pageNameText;
    public Sprite pageIconSprite;
    public Image pageIconImage;
    public Color pageColor;
    public Image newFlagImage;
    public bool isNew;
    private string tag;

    public static Action<SkinPage> onPageSelected;

    public string openedTag {
        get {
            if (string.IsNullOrEmpty (tag)) {
                // Built lazily, so the key is "Page_" followed by the enum name.
                tag = string.Format ("Page_{0}", pageType.ToString ());
            }
            return tag;
        }
    }

    public void SetOpenStatus (bool val) {
        PlayerPrefs.SetInt (openedTag, val ? 1 : 0);
    }
    public bool Opened {
        get {
            return PlayerPrefs.GetInt (openedTag, 0) == 1;
        }
    }

    public void Initialize () {
        if (!initialized) {
            // The new flag shows only for pages marked new that have never been opened.
            if (isNew && !Opened) {
                newFlagImage.enabled = true;
            }
            pageNameText.text = pageType.ToString ();
            pageIconImage.sprite = pageIconSprite;
            toggle.onValueChanged.AddListener (OnToggleValueChanged);
            SkinItem[] skinItems = skinContainer.GetComponentsInChildren<SkinItem> (true);
            for (int i = 0; i < skinItems.Length; i++) {
                skinItems[i].Initialize ();
                // pageType is assigned after the item's Initialize, so Initialize sees the item's
                // own serialized value.
                skinItems[i].pageType = this.pageType;
            }
            initialized = true;
        }
    }

    private void OnToggleValueChanged (bool status) {
        skinGroup.blocksRaycasts = status;
        skinGroup.interactable = status;
        skinGroup.alpha = status ? 1 : 0;
        if (status) {
            // The first show stores the page as opened, so later Initialize calls no longer enable
            // the new flag.
            if (!Opened) {
                SetOpenStatus (true);
            }
            if (onPageSelected != null) {
                onPageSelected (this);
            }
        }
    }
}
