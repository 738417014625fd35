/*
 * Singleton UI button that reports whether a pointer is resting on it, for boost input. Enter
 * during a drag is ignored, any exit clears the state, and enabling or disabling resets it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BoostButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private static BoostButton instance;
    private bool isTouching;

    public static BoostButton Instance => instance;

    void Awake()
    {
        if (null == instance)
            instance = this;
        else
            Destroy(this.gameObject);
    }

    public bool IsTouching
    {
        get => isTouching;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isTouching = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!eventData.dragging)
        {
            isTouching = true;
        }
    }

    void OnEnable()
    {
        isTouching = false;
    }

    void OnDisable()
    {
        isTouching = false;
    }
}
