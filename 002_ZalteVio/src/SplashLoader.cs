/*
 * Decodes image bytes from TextAsset fields into Texture2D objects and puts them on the
 * MeshRenderer's shared material, with the second one going to "_MaskTexture". Start and OnEnable
 * run identical steps and then remove the component unless DoNotDestroy is set. CreateTexture does
 * the same decoding without wrap handling and without self-removal, and signals completion through
 * checkdoneBool. A material that already has a main texture, when no mask asset is set, is left
 * unchanged.
 */
using UnityEngine;

public class SplashLoader : MonoBehaviour
{
    public TextAsset TextureAsset;
    public TextAsset TextureAsset2;
    public Texture2D SplashTexture;
    public Texture2D SplashTexture2;
    public bool mode32;
    public bool checkdoneBool;
    public bool wrap;
    public bool DoNotDestroy;

    private void Start()
    {
        // The first pass writes mainTexture onto the shared material, so any later pass takes this
        // exit unless a mask asset is present. That covers OnEnable followed by Start, or another
        // object sharing the material.
        if (GetComponent<MeshRenderer>().sharedMaterial.mainTexture && !TextureAsset2)
        {
            if (!DoNotDestroy)
            {
                Destroy(gameObject.GetComponent<SplashLoader>());
            }
            return;
        }
        if (TextureAsset == null)
        {
            Debug.LogError("Couldn't load ");
        }
        // Format and wrap choice: mode32 wins over wrap, so mode32 gives clamped RGBA32 even when
        // wrap is set. Wrap alone gives repeating RGBA32. Neither gives clamped RGB24 with no
        // alpha.
        if (mode32)
        {
            SplashTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            SplashTexture.wrapMode = TextureWrapMode.Clamp;
            SplashTexture.filterMode = FilterMode.Bilinear;
        }
        else if (wrap)
        {
            SplashTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            SplashTexture.wrapMode = TextureWrapMode.Repeat;
            SplashTexture.filterMode = FilterMode.Bilinear;
        }
        else
        {
            SplashTexture = new Texture2D(2, 2, TextureFormat.RGB24, false);
            SplashTexture.wrapMode = TextureWrapMode.Clamp;
            SplashTexture.filterMode = FilterMode.Bilinear;
        }
        // Guarantees clamping whenever wrap is off, whichever branch ran.
        if (!wrap)
        {
            SplashTexture.wrapMode = TextureWrapMode.Clamp;
        }
        // LoadImage resizes the 2x2 placeholder to the decoded image's dimensions.
        SplashTexture.LoadImage(TextureAsset.bytes);
        // Releases the source asset once its bytes are decoded.
        Resources.UnloadAsset(TextureAsset);
        if (TextureAsset2)
        {
            if (mode32)
            {
                // The mask texture gets no explicit wrap mode, so it keeps the Texture2D default.
                SplashTexture2 = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                SplashTexture2.filterMode = FilterMode.Bilinear;
            }
            else
            {
                SplashTexture2 = new Texture2D(2, 2, TextureFormat.RGB24, false);
                SplashTexture2.filterMode = FilterMode.Bilinear;
            }
            SplashTexture2.LoadImage(TextureAsset2.bytes);
            Resources.UnloadAsset(TextureAsset2);

            // Writing to sharedMaterial changes every renderer that uses that material, not just
            // this one.
            GetComponent<MeshRenderer>().sharedMaterial.mainTexture = SplashTexture;
            GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MaskTexture", SplashTexture2);
        }
        else
        {
            GetComponent<MeshRenderer>().sharedMaterial.mainTexture = SplashTexture;
        }
        // Removes only this component, so the GameObject and the textures it assigned stay in
        // place.
        if (!DoNotDestroy)
        {
            Destroy(gameObject.GetComponent<SplashLoader>());
        }
    }

    /// <summary>
    /// Same steps as Start. OnEnable runs before Start and again on every re-enable, so the guard
    /// at the top usually stops the second run.
    /// </summary>
    void OnEnable()
    {
        if (GetComponent<MeshRenderer>().sharedMaterial.mainTexture && !TextureAsset2)
        {
            if (!DoNotDestroy)
            {
                Destroy(gameObject.GetComponent<SplashLoader>());
            }
            return;
        }
        if (TextureAsset == null)
        {
            Debug.LogError("Couldn't load ");
        }
        if (mode32)
        {
            SplashTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            SplashTexture.wrapMode = TextureWrapMode.Clamp;
            SplashTexture.filterMode = FilterMode.Bilinear;
        }
        else if (wrap)
        {
            SplashTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            SplashTexture.wrapMode = TextureWrapMode.Repeat;
            SplashTexture.filterMode = FilterMode.Bilinear;
        }
        else
        {
            SplashTexture = new Texture2D(2, 2, TextureFormat.RGB24, false);
            SplashTexture.wrapMode = TextureWrapMode.Clamp;
            SplashTexture.filterMode = FilterMode.Bilinear;
        }
        if (!wrap)
        {
            SplashTexture.wrapMode = TextureWrapMode.Clamp;
        }
        SplashTexture.LoadImage(TextureAsset.bytes);
        Resources.UnloadAsset(TextureAsset);
        if (TextureAsset2)
        {
            if (mode32)
            {
                SplashTexture2 = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                SplashTexture2.filterMode = FilterMode.Bilinear;
            }
            else
            {
                SplashTexture2 = new Texture2D(2, 2, TextureFormat.RGB24, false);
                SplashTexture2.filterMode = FilterMode.Bilinear;
            }
            SplashTexture2.LoadImage(TextureAsset2.bytes);
            Resources.UnloadAsset(TextureAsset2);

            GetComponent<MeshRenderer>().sharedMaterial.mainTexture = SplashTexture;
            GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MaskTexture", SplashTexture2);
        }
        else
        {
            GetComponent<MeshRenderer>().sharedMaterial.mainTexture = SplashTexture;
        }
        if (!DoNotDestroy)
        {
            Destroy(gameObject.GetComponent<SplashLoader>());
        }
    }
    /// <summary>
    /// Callable variant with no wrap handling and no self-removal. checkdoneBool becomes true on
    /// both the skip path and after decoding, so a caller can poll it.
    /// </summary>
    public void CreateTexture()
    {
        if (GetComponent<MeshRenderer>().sharedMaterial.mainTexture && !TextureAsset2)
        {
            checkdoneBool = true;
            return;
        }
        if (TextureAsset == null)
        {
            Debug.LogError("Couldn't load ");
        }
        if (mode32)
        {
            SplashTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            SplashTexture.filterMode = FilterMode.Bilinear;
        }
        else
        {
            SplashTexture = new Texture2D(2, 2, TextureFormat.RGB24, false);
            SplashTexture.filterMode = FilterMode.Bilinear;
        }
        SplashTexture.LoadImage(TextureAsset.bytes);
        Resources.UnloadAsset(TextureAsset);
        if (TextureAsset2)
        {
            if (mode32)
            {
                SplashTexture2 = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                SplashTexture2.filterMode = FilterMode.Bilinear;
            }
            else
            {
                SplashTexture2 = new Texture2D(2, 2, TextureFormat.RGB24, false);
                SplashTexture2.filterMode = FilterMode.Bilinear;
            }
            SplashTexture2.LoadImage(TextureAsset2.bytes);
            Resources.UnloadAsset(TextureAsset2);

            GetComponent<MeshRenderer>().sharedMaterial.mainTexture = SplashTexture;
            GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MaskTexture", SplashTexture2);
        }
        else
        {
            GetComponent<MeshRenderer>().sharedMaterial.mainTexture = SplashTexture;
        }
        checkdoneBool = true;
    }
}
