/*
 * Refreshes the in-game leaderboard once a second. Each pass writes the player's survival time,
 * kills and tail length, then sorts all characters by score and gives consecutive ranks to the
 * living ones. It fills the top rows and also fills a separate row for the player with their rank.
 * The loop runs for as long as the coroutine lives.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class Leaderboard : MonoBehaviour
{
    public LeaderboardItem[] leaderboardItems;
    public LeaderboardItem playerRank;

    public TextMeshProUGUI playerSurvival, playerKill, playerLenght;

    private Character[] characters;
    private WaitForSeconds wfs = new WaitForSeconds(1f);

    void OnEnable()
    {
        StartCoroutine(CheckScores());
    }

    IEnumerator CheckScores()
    {
        while (true)
        {
            // The wait comes first, so the first refresh appears one second after enabling.
            yield return wfs;

            playerSurvival.text = GameManager.Instance.GameLength.ToString("0");
            playerKill.text = GameManager.Instance.Player.killCount.ToString();
            playerLenght.text = GameManager.Instance.Player.TailLength.ToString();

            bool foundPlayer = false;
            characters = GameManager.Instance.characters.OrderByDescending(i => i.Score).ToArray();
            int r = 0;
            for (int i = 0, l = characters.Length; i < l; i++)
            {
                if (characters[i].Alive)
                {
                    // Ranks are zero-based and count only living characters, so dead ones in the
                    // sorted list leave no gaps. The player row shows r + 1.
                    characters[i].rank = r;
                    if (r < leaderboardItems.Length)
                    {
                        leaderboardItems[r].SetData(characters[i].SpriteRenderer.sprite, $"{characters[i].name}", characters[i].Score, Color.grey);
                        if (!foundPlayer && characters[i].Index == GameManager.Instance.Player.Index)
                        {
                            foundPlayer = true;
                            playerRank.SetData(r + 1, characters[i].SpriteRenderer.sprite, $"{characters[i].name}", characters[i].Score, Color.grey);
                        }
                    }
                    else
                    {
                        // A player below the visible rows still gets their true rank: with 5 rows
                        // and the player 8th among the living, playerRank shows "#8".
                        if (!foundPlayer && characters[i].Index == GameManager.Instance.Player.Index)
                        {
                            playerRank.SetData(r + 1, characters[i].SpriteRenderer.sprite, $"{characters[i].name}", characters[i].Score, Color.grey);
                            foundPlayer = true;
                        }
                    }

                    r++;
                }
            }
        }
    }
}
