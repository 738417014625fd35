/*
 * Serializable record holding a best score plus kill and evade interval integers.
 */
using UnityEngine;

[System.Serializable]
public class BestScoreDifficulty {
    [SerializeField]
    public int BestScore;
    [SerializeField]
    public int KillInterval;
    [SerializeField]
    public int EvadeInterval;
}
