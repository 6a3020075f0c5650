/*
 * Runs once at Start and converts textures to and from raw bytes. An assigned ImageTo is encoded
 * and written to disk as a .bytes file. An assigned ByteData2 asset is decoded into ImageTEST, and
 * its raw bytes are written out as a PNG file.
 */
using UnityEngine;
using System.IO;

public class ImageAsstetCreator : MonoBehaviour
{
    public Texture2D ImageTo;
    public Texture2D ImageTEST;
    public string FileName;
    private TextAsset asset;
    private StreamWriter writer;
    public string Path;
    public TextAsset ByteData2;
    public string PathForTexture;
    public bool Jpg;
    public bool RemoveAlpha;
    public bool LowerColorRange;
    public bool Resize;
    public int width;
    private void AppendString(string appendString)
    {

        byte[] pngData;
        // Jpg chooses JPG encoding, otherwise PNG is used; ImageTo must be a readable texture for
        // either encoder.
        if(Jpg)
        {
            pngData = ImageTo.EncodeToJPG();
        }
        else
        {
           pngData = ImageTo.EncodeToPNG();
        }
        // Path is joined directly to FileName, so it must end in a directory separator; Unity
        // imports a .bytes file as a TextAsset.
        File.WriteAllBytes(Path + FileName + ".bytes", pngData);
    }
    void Start()
    {
        if (ImageTo) 
        {
            AppendString("");
        }
        if (ByteData2) 
        {
            bla();
        }
    }
    private void bla() 
    {
        ImageTEST = new Texture2D(1, 1);
        ImageTEST.LoadImage(ByteData2.bytes);
        File.WriteAllBytes(PathForTexture + "Heros.png", ByteData2.bytes);
    }
}
