/*
 * Decodes TextureAsset into a clamped RGBA32 texture, cuts a sprite from it for the
 * SpriteRenderer, then removes itself.
 */
using UnityEngine;

public class Spriteloader : MonoBehaviour
{
    public TextAsset TextureAsset;
    public Texture2D SplashTexture;

    public float width;
    public float higth;
    public int PixeltoUnitys;

    public void Start()
    {
        if (TextureAsset == null)
        {
            Debug.LogError("Couldn't load ");
        }

        SplashTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        SplashTexture.filterMode = FilterMode.Bilinear;

        SplashTexture.LoadImage(TextureAsset.bytes);
        Resources.UnloadAsset(TextureAsset);
        SplashTexture.wrapMode = TextureWrapMode.Clamp;

        // The rect starts at pixel (1,1), so width and higth must fit within the image minus one
        // pixel: a 256x256 image allows at most 255x255.
        GetComponent<SpriteRenderer>().sprite = Sprite.Create(SplashTexture, new Rect(1f, 1f, width, higth), new Vector2(0.5f, 0.5f), PixeltoUnitys);
        GetComponent<SpriteRenderer>().sprite.texture.wrapMode = TextureWrapMode.Clamp;

        Destroy(gameObject.GetComponent<Spriteloader>());
    }
}
