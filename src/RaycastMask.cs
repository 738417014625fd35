/*
 * Lets UI raycasts hit this Image only where the sprite pixel under the pointer has alpha above
 * zero. The screen point is turned into rect-local space, shifted so the origin is the bottom-left
 * corner, and then mapped to a texel inside the sprite's texture rect. Most image types map
 * linearly, while sliced images copy the borders unscaled and stretch the middle. If reading the
 * texture fails, an error is logged, this component is removed, and the point counts as a miss.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (RectTransform))]
[RequireComponent (typeof (Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
    private Image _image;
    private Sprite _sprite;

    public void Start( )
    {
        _image = GetComponent<Image> ( );
    }

    public bool IsRaycastLocationValid (Vector2 sp, Camera eventCamera)
    {
        // The sprite is read on every check, so a sprite swapped at runtime is followed.
        _sprite = _image.sprite;

        var rt = (RectTransform)transform;
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, sp, eventCamera, out localPos);
        // Adding pivot times size turns pivot-relative coordinates into 0..width and 0..height
        // measured from the bottom-left.
        Vector2 pivotBasedPos = new Vector2(localPos.x + rt.pivot.x * rt.rect.width, localPos.y + rt.pivot.y * rt.rect.height);

        Rect textureSpaceRect = _sprite.textureRect;
        Rect rectTransformRect = rt.rect;

        int x = 0;
        int y = 0;
        switch (_image.type)
        {
            case Image.Type.Sliced:
            {
                var border = _sprite.border;

                if (pivotBasedPos.x < border.x)
                    x = Mathf.FloorToInt(textureSpaceRect.x + pivotBasedPos.x);
                else if (pivotBasedPos.x > rectTransformRect.width - border.z)
                    x = Mathf.FloorToInt(textureSpaceRect.x + textureSpaceRect.width - (rectTransformRect.width - pivotBasedPos.x));
                else
                    x = Mathf.FloorToInt(textureSpaceRect.x + border.x + ((pivotBasedPos.x - border.x) / (rectTransformRect.width - border.x - border.z)) * (textureSpaceRect.width - border.x - border.z));

                if (pivotBasedPos.y < border.y)
                    y = Mathf.FloorToInt(textureSpaceRect.y + pivotBasedPos.y);
                else if (pivotBasedPos.y > rectTransformRect.height - border.w)
                    y = Mathf.FloorToInt(textureSpaceRect.y + textureSpaceRect.height - (rectTransformRect.height - pivotBasedPos.y));
                else
                    y = Mathf.FloorToInt(textureSpaceRect.y + border.y + ((pivotBasedPos.y - border.y) / (rectTransformRect.height - border.y - border.w)) * (textureSpaceRect.height - border.y - border.w));
                break;
            }
            default:
            {
                x = Mathf.FloorToInt(textureSpaceRect.x + textureSpaceRect.width * pivotBasedPos.x / rectTransformRect.width);
                y = Mathf.FloorToInt(textureSpaceRect.y + textureSpaceRect.height * pivotBasedPos.y / rectTransformRect.height);
                break;
            }
        }

        try
        {
            Color color = _sprite.texture.GetPixel(x, y);

            return (color.a > 0);

        } catch (UnityException)
        {
            Debug.LogError ("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled' : " + name);
            // Once the filter component is gone, raycasts are no longer filtered by alpha.
            Destroy (this);
            return false;
        }
    } 
}
