/*
 * Static helpers that load textures from Resources into materials, instantiate and destroy
 * prefabs, and turn screen pixels into world units with a camera. The CoverScreen methods use
 * those world-space measures to resize a SpriteQuad so that it spans the screen. ScreenWidth and
 * ScreenHeight swap the screen axes on mobile devices depending on how the device is held.
 */
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using UnityEngine;

namespace ZalteVio
{
    public static class AppUtils
    {
        /// <summary>
        /// With asBytes set, a TextAsset holding encoded image bytes is decoded into a new texture
        /// and the asset is then unloaded; otherwise a Texture2D is loaded directly. Both routes go
        /// through SwitchTexture.
        /// </summary>
        public static void LoadTexture(Material material, string resourcesPath, bool asBytes = false)
        {
            if (asBytes)
            {
                var asset = Resources.Load(resourcesPath, ResourcePackage.TextAssetType);
                
                if (asset == null) { Debug.LogWarning("Unable to load " + resourcesPath); }
                
                var bytes = asset as TextAsset;

                if (bytes == null)
                {
                    Debug.LogWarning("Unable to load (bytes)" + resourcesPath);
                }
                LoadTexture(material, bytes.bytes);
                Resources.UnloadAsset(bytes);
            }
            else
            {
                var asset = Resources.Load(resourcesPath, typeof(Texture2D));

                if (asset == null) { Debug.LogWarning("Unable to load " + resourcesPath); }

                var tex = asset as Texture2D;

                if (tex == null)
                {
                    Debug.LogWarning("Unable to load (texture)" + resourcesPath);
                }

                AppUtils.SwitchTexture(material, tex);
            }
        }

        public static void LoadTexture(Material material, byte[] bytes)
        {
            // The 2x2 size is only a starting size; LoadImage resizes the texture to match the
            // decoded image.
            var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false) {filterMode = FilterMode.Bilinear};
            tex.LoadImage(bytes);
            AppUtils.SwitchTexture(material, tex);
        }

        public static GameObject LoadGameObject(string path)
        {
            var prefab = Resources.Load<GameObject>(path);

            return Object.Instantiate(prefab) as GameObject;
        }

        /// <summary>
        /// Takes the variable by ref so the caller's reference is cleared; UnloadUnusedAssets then
        /// frees resources that nothing references any more.
        /// </summary>
        public static void UnloadGameObject(ref GameObject instance)
        {
            Object.Destroy(instance);
            instance = null;
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Destroys the material's previous main texture before assigning the new one, so a texture
        /// passed in here becomes owned by this material and must not be shared elsewhere.
        /// </summary>
        public static void SwitchTexture(Material material, Texture texture)
        {
            var prev = material.mainTexture;

            if (prev != null)
            {
                Object.Destroy(prev);
                material.mainTexture = null;
            }

            material.mainTexture = texture;
        }

        /// <summary>
        /// World-space size of the whole screen, found by projecting the bottom-left and top-right
        /// pixel corners.
        /// </summary>
        public static Vector2 GetScreenSizeWorld(Camera camera)
        {
            var topRight = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
            var bottomLeft = camera.ScreenToWorldPoint(Vector3.zero);

            return topRight - bottomLeft;
        }

        /// <summary>
        /// World-space size of a single pixel, found by projecting pixel (1,1) and the origin.
        /// </summary>
        public static Vector2 GetPixelScale(Camera camera)
        {
            var topRight = camera.ScreenToWorldPoint(new Vector3(1, 1, 0));
            var bottomLeft = camera.ScreenToWorldPoint(Vector3.zero);

            return topRight - bottomLeft;
        }

        public static Vector2 ScreenSizeWorld
        {
            get { return GetScreenSizeWorld(Camera.main); }
        }

        public static Vector3 PixelScale
        {
            get { return GetPixelScale(Camera.main); }
        }

        public static void CoverScreenX(SpriteQuad quad, Camera camera)
        {
            // Does nothing when the quad's rounded Width already equals Screen.width.
            if (Mathr.RoundInt(quad.Width) == Screen.width) return;

            // Scales both axes by the same factor, e.g. a screen 480 world units wide and a quad
            // 240 wide doubles the quad.
            float inverse = (GetScreenSizeWorld(camera).x / quad.Width);
            quad.Size2 *= inverse;
        }

        public static void CoverScreenY(SpriteQuad quad, Camera camera)
        {
            if (Mathr.RoundInt(quad.Height) == Screen.height) return;

            float inverse = (GetScreenSizeWorld(camera).y / quad.Height);
            quad.Size2 *= inverse;
        }

        public static void CoverScreenX(SpriteQuad quad, Camera camera, out float scale)
        {
            scale = (GetScreenSizeWorld(camera).x / quad.Width);
            quad.Size2 *= scale;
        }

        /// <summary>
        /// Fits the axis whose screen-to-texture ratio is larger to the screen, minus the inset, in
        /// world units, and derives the other axis from the texture's aspect. E.g. on a 1024x768
        /// screen a 512x512 texture gives 2 against 1.5, so the width fills the screen and the
        /// height equals the width, running past the top and bottom.
        /// </summary>
        public static void CoverScreen(SpriteQuad quad, Point2 inset, Camera camera)
        {
            var texSize = quad.renderer.material.mainTexture.GetSize();

            float widthDis = Screen.width/(float) texSize.x;
            float heightDis = Screen.height/(float) texSize.y;

            var pixelScale = GetPixelScale(camera);

            if (widthDis > heightDis)
            {
                quad.Width = (Screen.width - inset.x)*pixelScale.x;
                quad.Height = texSize.y*(quad.Width/texSize.x);
            }
            else
            {
                quad.Height = (Screen.height - inset.y)*pixelScale.y;
                quad.Width = texSize.x*(quad.Height/texSize.y);
            }
        }

        public static void CoverScreen(SpriteQuad quad)
        {
            AppUtils.CoverScreen(quad, Point2.Zero, Camera.main);
        }

        public static float AspectRatio
        {
            get { return (float) Screen.width/Screen.height; }
        }

        public static int ScreenWidth
        {
            get { return AppUtils.RotateScreenCoord(Screen.width, Screen.height); }
        }

        public static int ScreenHeight
        {
            get { return AppUtils.RotateScreenCoord(Screen.height, Screen.width); }
        }

        /// <summary>
        /// On iPhone and Android every orientation except the two portrait ones, including face up,
        /// face down and unknown, returns the rotated value; all other platforms return the normal
        /// one.
        /// </summary>
        public static int RotateScreenCoord(int normal, int rotated)
        {
            if ((Application.platform == RuntimePlatform.IPhonePlayer) || (Application.platform == RuntimePlatform.Android))
            {
                switch (Input.deviceOrientation)
                {
                    case DeviceOrientation.Portrait:
                    case DeviceOrientation.PortraitUpsideDown:
                        break;
                    default:
                        return rotated;
                }
            }
            return normal;
        }
    }
}
