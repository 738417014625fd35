/*
 * Base screen: enabling its object calls ShowScreen, which applies this screen's drag threshold,
 * and disabling it calls HideScreen.
 */
using UnityEngine;

public class UIScreen : MonoBehaviour
{
    public int dragThreshold = 40;
    protected virtual void OnEnable()
    {
        ShowScreen();
    }
    protected virtual void OnDisable()
    {
        HideScreen();
    }

    public virtual void ShowScreen()
    {
        Utils.instance.SetDragThreshold(dragThreshold);
    }
    public virtual void HideScreen()
    {

    }
}
