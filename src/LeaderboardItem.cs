/*
 * One leaderboard row: it sets a skin sprite, a name, a score and a tint shared by the index text
 * and the line image. The rank overload also writes the index as "#" plus the number, such as
 * "#3", and then reuses the other overload.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LeaderboardItem : MonoBehaviour
{
    public Image skinImage;
    public TextMeshProUGUI indexText;
    public Text nameText;
    public TextMeshProUGUI scoreText;
    public Image lineImage;

    public void SetData(Sprite skinSprite, string name, int score, Color color)
    {
        skinImage.sprite = skinSprite;
        indexText.color = lineImage.color = color;
        nameText.text = name;
        scoreText.text = score.ToString();
    }

    public void SetData(int rank, Sprite skinSprite, string name, int score, Color color)
    {
        indexText.text = $"#{rank}";
        SetData(skinSprite, name, score, color);
    }
}
