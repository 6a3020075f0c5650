/*
 * Plays a flip-book animation. Start decodes each image TextAsset into a texture on the material
 * at the same index, and Update swaps the MeshRenderer's shared material through MAList at a fixed
 * interval.
 */
using UnityEngine;

public class SpriteAnimatedBytes : MonoBehaviour
{

    public Material[] MAList;
    public TextAsset[] TAssetList;
    public bool GoBackAndFoward;
    private bool back;
    private int SpriteiD;
    public float SwitchTime;
    private float OldSwtich;
    // Use this for initialization
    void Start()
    {
        OldSwtich = SwitchTime;
        for (int i = 0; i < TAssetList.Length; i++)
        {
            if (TAssetList[i] == (null)) { Debug.LogError("Couldn't load "); }

             Texture2D tex = new Texture2D(2, 2, TextureFormat.RGB24, false);
            tex.filterMode = FilterMode.Bilinear;
           Texture2D idleTex = tex;
           // LoadImage resizes the 2x2 placeholder to the image's own size; MAList needs at least
           // as many entries as TAssetList.
           idleTex.LoadImage(TAssetList[i].bytes);
           Resources.UnloadAsset(TAssetList[i]);
            MAList[i].mainTexture = idleTex;

        }
        if (back) 
        {
            // Mirrors the first half onto the second half: with 6 materials, indices 5, 4 and 3
            // get the textures of 0, 1 and 2.
            for (int i = 0; i < MAList.Length / 2; i++)
            {
                MAList[MAList.Length - (i + 1)].mainTexture = MAList[i].mainTexture;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

        SwitchTime -= Time.deltaTime;
        // Frames advance only while the stored interval is at most 4 seconds. The countdown
        // restarts from OldSwtich, so SetNewSwtichTimmer takes effect at the next switch.
        if (SwitchTime < 0 && !(OldSwtich > 4))
        {
            SwitchTime = OldSwtich;
            GetComponent<MeshRenderer>().sharedMaterial = MAList[SpriteiD];
            SpriteiD++;
            if (SpriteiD >= MAList.Length)
            {
                SpriteiD = 0;
                
            }
        }
    }
    public void SetNewSwtichTimmer(float NewTimmer) 
    {
        OldSwtich = NewTimmer;
    }
    public float GetOldSwtichTimmer() 
    {
        return OldSwtich;
    }

}
