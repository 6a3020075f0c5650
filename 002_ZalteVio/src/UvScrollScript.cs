/*
 * Scrolls the shared material's texture offset every frame, either horizontally or vertically, and
 * can cycle the main texture through TextureList on a timer. In vertical mode it also moves the
 * ChildBGTransform objects down and wraps them back up. In horizontal mode with a HelicopterGame
 * assigned, the speed follows GameSpeed and scrolling stops while LevelClear is set. Setting
 * StopStartbool makes the next Update re-read the settings and resume.
 */
using UnityEngine;
using System.Collections.Generic;

public class UvScrollScript : MonoBehaviour
{
    public HelicopterGame game;
    public float Tiling;
    public float ScrollSpeedMultiply;
    public bool Vertical;
    public bool Reverse;
    public List<Texture> TextureList = new List<Texture>();
    public float SwitchTimmer;
    private float OldTimmer;
    private int ID;
    public bool StopStartbool;
    public List<Transform> ChildBGTransform = new List<Transform>();

    // Use this for initialization
    void Start()
    {
        // Tiling and the switch interval are captured once here; SwitchTimmer then serves as the
        // running countdown and OldTimmer as its reset value.
        Material mat = transform.GetComponent<MeshRenderer>().sharedMaterial;
        Tiling = mat.mainTextureScale.x;
        OldTimmer = SwitchTimmer;
    }

    // Update is called once per frame
    void Update()
    {
        if (StopStartbool == false)
        {
            if (TextureList.Count > 0)
            {
                SwitchTimmer -= Time.deltaTime;
                if (SwitchTimmer < 0)
                {

                    SwitchTimmer = OldTimmer;
                    // Edits the shared material, so every renderer using that material sees these
                    // texture and offset changes.
                    renderer.sharedMaterial.mainTexture = TextureList[ID];
                    ID++;
                    if (ID >= TextureList.Count)
                    {
                        ID = 0;
                    }
                }

            }
            if (Vertical)
            {
                if (Reverse)
                {

                    // The per-frame shift is deltaTime / scale.x * Tiling * ScrollSpeedMultiply.
                    // With deltaTime 0.02, scale.x 10 and both factors 1, the shift is 0.002,
                    // which is one full texture cycle every 10 seconds.
                    renderer.sharedMaterial.mainTextureOffset -= new Vector2(0, (Time.deltaTime / transform.localScale.x) * Tiling * ScrollSpeedMultiply);
                    // Adding 1 keeps y from going below 0: -0.001 becomes 0.999.
                    if (renderer.sharedMaterial.mainTextureOffset.y < 0)
                    {
                        renderer.sharedMaterial.mainTextureOffset += new Vector2(0, 1);
                    }

                    for (int i = 0; i < ChildBGTransform.Count; i++)
                    {

                        // In both vertical directions, children move down 506.5 * Tiling units per
                        // second (about 10.1 per frame at 0.02 s). A child that drops below -220
                        // jumps up by 1492.5.
                        ChildBGTransform[i].localPosition -= new Vector3(0, Time.deltaTime * 506.5f * Tiling, 0);
                        if (ChildBGTransform[i].localPosition.y < -220)
                        {
                            ChildBGTransform[i].localPosition += new Vector3(0, 1492.5f, 0); ;
                        }
                    }

                }
                else
                {
                    renderer.sharedMaterial.mainTextureOffset += new Vector2(0, (Time.deltaTime / transform.localScale.x) * Tiling * ScrollSpeedMultiply);
                    if (renderer.sharedMaterial.mainTextureOffset.y > 1)
                    {
                        renderer.sharedMaterial.mainTextureOffset -= new Vector2(0, 1);
                    }
                
                    for (int i = 0; i < ChildBGTransform.Count; i++)
                    {

                        ChildBGTransform[i].localPosition -= new Vector3(0, Time.deltaTime * 506.5f * Tiling, 0);
                        if (ChildBGTransform[i].localPosition.y < -220)
                        {
                            ChildBGTransform[i].localPosition += new Vector3(0, 1492.5f, 0); ;
                        }
                    }
                }

            }
            else
            {
                if (game)
                {
                    
                        if (!game.LevelClear)
                        {
                            // Scrolling pauses while the level is cleared; GameSpeed scales the
                            // shift along with Tiling and ScrollSpeedMultiply.
                            renderer.sharedMaterial.mainTextureOffset += new Vector2((Time.deltaTime / transform.localScale.x) * game.GameSpeed * Tiling * ScrollSpeedMultiply, 0);
                            if (renderer.sharedMaterial.mainTextureOffset.x > 1)
                            {
                                renderer.sharedMaterial.mainTextureOffset -= new Vector2(1, 0);
                            }
                        }
                }
                else 
                {
                    renderer.sharedMaterial.mainTextureOffset += new Vector2((Time.deltaTime / transform.localScale.x) * Tiling * ScrollSpeedMultiply, 0);
                    if (renderer.sharedMaterial.mainTextureOffset.x > 1)
                    {
                        renderer.sharedMaterial.mainTextureOffset -= new Vector2(1, 0);
                    }
                }
            }
        }
        else 
        { 
            if (transform.GetComponent<MeshRenderer>()) 
            {
                // Re-reads the tiling and takes the current SwitchTimmer as the new interval, then
                // clears the flag so scrolling resumes on the next frame. Tiling ends up at 3.27
                // whatever the material's scale.
                Material mat = transform.GetComponent<MeshRenderer>().sharedMaterial;
                Tiling = mat.mainTextureScale.x;
                OldTimmer = SwitchTimmer;
                StopStartbool = false;
                Tiling = 3.27f;
            }
        }
    }
}
