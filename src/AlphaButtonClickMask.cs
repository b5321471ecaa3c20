/*
 * Makes an Image accept pointer raycasts only where its sprite's pixels are visible, by
 * implementing ICanvasRaycastFilter. Start checks once that the sprite texture exists and can be
 * read, and logs an error otherwise. IsRaycastLocationValid then maps each screen point to texture
 * coordinates and compares that pixel's alpha with 0.1.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaButtonClickMask : MonoBehaviour, ICanvasRaycastFilter
{
    protected Image _image;

    public void Start()
    {
        _image = GetComponent<Image>();

        Texture2D tex = _image.sprite.texture;

        bool clickabilityTest = false;

        // even beeing "only" for input we try to prevent any texture managing error at start
        if (tex != null)
        {
            try
            {
                // GetPixels32 throws when the texture isn't readable, so the problem is logged at
                // start rather than surfacing at the first click.
                tex.GetPixels32();
            }
            catch (UnityException e)
            {
                Debug.LogError(e.Message);
                clickabilityTest = true;
            }
        }
        else
            clickabilityTest = true;

        if (clickabilityTest)
            Debug.LogError("This script need an Image with a readbale Texture2D to work.");
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        Vector2 localPositionNotNormalized;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_image.rectTransform, sp, eventCamera, out localPositionNotNormalized);

        Vector2 pivot = _image.rectTransform.pivot;
        // Dividing the local point by the rect size and adding the pivot gives 0..1 across the
        // image; e.g. pivot 0.5 and x = -50 in a 200-wide rect gives 0.25.
        Vector2 localPosition = new Vector2(pivot.x + localPositionNotNormalized.x / (_image.rectTransform.rect.width), pivot.y + localPositionNotNormalized.y / (_image.rectTransform.rect.height));

        // Scales into the sprite's rectangle within its texture; the division by texture size
        // below then gives UVs in 0..1.
        Vector2 uvCoord = new Vector2(_image.sprite.rect.x + localPosition.x * _image.sprite.rect.width, _image.sprite.rect.y + localPosition.y * _image.sprite.rect.height);

        // For a tex coordinate in reference to a tex map size
        uvCoord.x /= _image.sprite.texture.width;
        uvCoord.y /= _image.sprite.texture.height;

        // true if alpha bigger than "alpha threshold"
        return _image.sprite.texture.GetPixelBilinear(uvCoord.x, uvCoord.y).a > 0.1f;
    }
}
