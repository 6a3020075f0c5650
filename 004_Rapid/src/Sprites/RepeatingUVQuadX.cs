/*
 * Scrolls a quad's texture coordinates horizontally across a band of rows in its material's
 * texture, which gives a repeating pulse. Start sizes the quad and works out pixel-to-UV factors
 * from the texture and the layer's camera scale. Update then advances a 0–1 timer at PulseSpeed
 * and passes it to UpdateUVs as the left U offset. YRow, YPixels and UvPositionX rebuild the UVs
 * as soon as they change, and a zero PulseSpeed disables the component so Update stops.
 */
using UnityEngine;

using Rapid;
using Rapid.Unity;
using Rapid.Xml;

namespace Rapid.Sprites
{
    public class RepeatingUVQuadX : SpriteQuadEdit
    {
        /// <summary>
        /// The four corner UVs, rebuilt in place and assigned to the mesh on every UpdateUVs.
        /// </summary>
        private Vector2[] _uvs = null;
        private Vector2 _textureToWorld = Vector2.zero;
        /// <summary>
        /// Reciprocal of the texture's world size. It stays zero until InitializeUVs runs, and
        /// while zero every corner's U collapses onto _uvX.
        /// </summary>
        private Vector2 _unitsToUvs = Vector2.zero;
        private float _worldScale = 0;
        private float _texScaleY = 0;
        private Vector2 _uvScale = Vector2.one;
        private float _uvX = 0f;

        [SerializeField]
        private int _yRow = 0;
        [SerializeField]
        private int _yPixels = 1;
        /// <summary>
        /// Scroll phase in [0,1) advanced by Update. It overwrites _uvX every frame, so a value set
        /// through UvPositionX only holds while Update is not running.
        /// </summary>
        private float _timer = 0f;

        [SerializeField]
        private float _pulseSpeed = 4;

        public int YPixels
        {
            get { return _yPixels; }
            set
            {
                // Clamped to at least one pixel so the band never has zero height.
                value = Mathr.Max(value, 1);
                if (value == _yPixels) return;
                _yPixels = value;

                UpdateUVs();
            }
        }

        public int YRow
        {
            get { return _yRow; }
            set
            {
                if (value == _yRow) return;
                _yRow = value;

                UpdateUVs();
            }
        }

        public float PulseSpeed
        {
            get { return _pulseSpeed; }
            set
            {
                _pulseSpeed = value;
                // A disabled Unity component gets no Update calls, so a zero speed freezes the
                // scrolling.
                this.enabled = !Mathr.IsZero(_pulseSpeed);
            }
        }

        public float UvPositionX
        {
            set
            {
                _uvX = value;
                UpdateUVs();
            }
        }

        public Vector3 Direction3
        {
            get
            {
                return this.transform.right;
            }
        }

        public Vector2 Direction2
        {
            get
            {
                return transform.right;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            _uvs = new Vector2[4];
        }

        protected virtual void Start()
        {
            // Initialize with sprite from texture
            InitializeUVs();
            // Reassigning runs the setter, so a serialized zero speed disables Update from the
            // start.
            PulseSpeed = _pulseSpeed;
        }

        protected void Update()
        {
            if (RTime.Clock.Stopped) return;

            _timer += PulseSpeed * RTime.SmoothDelta;
            // Subtracting one wraps the phase; for example, 0.98 plus 0.05 gives 1.03, which
            // becomes 0.03.
            if (_timer >= 1f) _timer--;
            _uvX = _timer;

            UpdateUVs();
        }

        public virtual void InitializeUVs()
        {
            Material mat = this.renderer.sharedMaterial;
            if (mat == null) return;
            Texture2D tex = mat.mainTexture as Texture2D;
            if (tex == null) return;

            // Calculate UVs
            Point2 size = tex.GetSize();
            Vector2 wrldSize = size.Vector();

            SpriteCameraSetting camSet = SpriteDatabase.Current.GetCameraSetting(this.Layer);
            _worldScale = camSet.Scale;

            // World size of the texture is its pixel count times the scale, so _worldScale is the
            // world size of one pixel. For example, a 256x64 texture at 0.01 gives 2.56x0.64.
            _textureToWorld = wrldSize * _worldScale;
            _texScaleY = 1f / wrldSize.y;
            _unitsToUvs = new Vector2(1f / _textureToWorld.x, 1f / _textureToWorld.y);

            // Set quad size
            this.Height = _worldScale;
            UpdateUVs();
        }

        public virtual void UpdateUVs()
        {
            if (_uvs == null || _uvs.Length != 4) _uvs = new Vector2[4];
            // U span of the quad, which is its width as a fraction of the texture's world width.
            // With the 2.56 example, a Width of 1.28 gives 0.5.
            float wmul = Width * _unitsToUvs.x * _uvScale.x;
            // V of the band's edge, counted in rows of YRow pixels; corners step away from it by
            // YPixels pixels. For example, with YRow 2 and YPixels 4 on a 64-pixel texture, a
            // corner whose FullUVs y is 1 lands at 2/64 - 4/64.
            float proy = (YRow * _texScaleY);
            float hmul = (_texScaleY * YPixels);

            for (int i = 0; i < 4; i++)
            {
                Vector2 uv = SpriteBase.FullUVs[i];
                _uvs[i] = new Vector2(_uvX + uv.x * wmul, proy - (uv.y * hmul));
            }

            // Builds the mesh on demand so that UVs set before setup still get applied.
            if (_mesh == null) this.Setup();
            if (_mesh != null) _mesh.uv = _uvs;
        }

        public override Rapid.Xml.XmlNode ToXml()
        {
            XmlNode node = base.ToXml();
            node.Name = "RepeatingUVQuadX";

            node.CreateAttribute("PulseSpeed", PulseSpeed);
            node.CreateAttribute("YRow", YRow);
            node.CreateAttribute("YPixels", YPixels);

            return node;
        }

        public override void FromXml(Rapid.Xml.XmlNode node)
        {
            base.FromXml(node);

            // The fields are written directly, then PulseSpeed is reassigned so its setter updates
            // enabled.
            _pulseSpeed = node.TryGetAttributeFloat("PulseSpeed", PulseSpeed);
            _yRow = node.TryGetAttributeInt("YRow", YRow);
            _yPixels = node.TryGetAttributeInt("YPixels", YPixels);

            PulseSpeed = _pulseSpeed;
        }
    }
}
