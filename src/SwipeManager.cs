using UnityEngine;

public enum Swipe { Up, Down, Left, Right }

/// <summary>
/// Reads the primary touch and raises the direction of a swipe when the touch is released farther
/// than minSwipeDistance from where it began. The larger axis decides the direction.
/// </summary>
public class SwipeManager : MonoBehaviour
{
    public delegate void SwipeActions(Swipe swipe);

    /// <summary>
    /// Occurs when a swipe is detected.
    /// </summary>
    public static event SwipeActions OnSwipeDetected;

    /// <summary>
    /// Minimum distance in pixels between press and release.
    /// </summary>
    public float minSwipeDistance = 50f;

    private Vector2 startPosition;
    private bool touching;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            startPosition = Input.mousePosition;
            touching = true;
        }
        else if (touching && Input.GetMouseButtonUp(0))
        {
            touching = false;
            Vector2 delta = (Vector2)Input.mousePosition - startPosition;

            if (delta.magnitude < minSwipeDistance || OnSwipeDetected == null)
            {
                return;
            }

            if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            {
                OnSwipeDetected(delta.x > 0 ? Swipe.Right : Swipe.Left);
            }
            else
            {
                OnSwipeDetected(delta.y > 0 ? Swipe.Up : Swipe.Down);
            }
        }
    }
}
