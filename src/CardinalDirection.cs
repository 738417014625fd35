/*
 * Holds fixed Vector2 offsets for the four axis directions and the four diagonals on a grid. The
 * diagonal ones are not normalized, so their length is about 1.414, not 1.
 */
using UnityEngine;

internal class CardinalDirection {
    public static readonly Vector2 Up = new Vector2(0,1);
    public static readonly Vector2 Down = new Vector2(0,-1);
    public static readonly Vector2 Right = new Vector2(1,0);
    public static readonly Vector2 Left = new Vector2(-1,0);

    public static readonly Vector2 UpRight = new Vector2(1,1);
    public static readonly Vector2 UpLeft = new Vector2(-1,1);

    public static readonly Vector2 DownRight = new Vector2(1,-1);
    public static readonly Vector2 DownLeft = new Vector2(-1,-1);
}
