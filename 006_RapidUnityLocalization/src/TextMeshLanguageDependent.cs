/*
 * Keeps a TextMesh showing the entry for EntryID in the active language. Start records the mesh's
 * character size as the base and applies the language; later changes arrive through the listener
 * registration made by the base class. Each change can swap in this language's font group from
 * LanguageFontCollector, then sets the text with the entry's Scale applied to the base size,
 * shrinks the mesh to MaxWidthBound, and applies TextColor.
 */
using UnityEngine;

namespace Rapid.Unity.Localization
{
    [AddComponentMenu("Rapid/Localization/Text Mesh Language Dependent")]
    public class TextMeshLanguageDependent : LanguageListener
    {
        /// <summary>
        /// Base character size captured in Start; every update multiplies this rather than the
        /// current size, so scales and width shrinks don't build up across language changes.
        /// </summary>
        protected float _originalScale = 1.0f;
        public string EntryID = "";
        public string DefaultText = "";
        public bool FontDependent = true;
        /// <summary>
        /// When set, a language change only swaps the font and leaves the text and size as they
        /// are.
        /// </summary>
        public bool FontDependentOnly = false;
        public string FontGroup = "";

        public bool UseColor = false;
        public Color32 TextColor = new Color32(255, 255, 255, 255);
        /// <summary>
        /// Zero or negative turns width limiting off.
        /// </summary>
        public float MaxWidthBound = -1.0f;

        protected TextMesh _textMesh;
        protected MeshRenderer _renderer;

        public override void CacheComponents()
        {
            base.CacheComponents();
            _textMesh = GetComponent<TextMesh>();
        }

        void Start()
        {
            _originalScale = _textMesh.characterSize;
            OnLanguageChanged();
        }
        /// <summary>
        /// OnEnable runs before Start, while _renderer is still unset, so this only limits the
        /// width on later re-enables.
        /// </summary>
        protected virtual void OnEnable()
        {
            UpdateTextBounds();
        }
        public virtual string GetText()
        {
            return LanguageDatabase.Current.TryGetText(EntryID, DefaultText);
        }
        public virtual void UpdateText()
        {
            var entry = LanguageDatabase.Current.TryFindEntry(EntryID);
            if (entry != null)
            {
                _textMesh.characterSize = _originalScale * entry.Scale;
                _textMesh.text = entry.Content;
            }
            else
            {
                _textMesh.characterSize = _originalScale;
                _textMesh.text = DefaultText;
            }
            UpdateTextBounds();
        }

        public virtual void UpdateTextBounds()
        {
            if (MaxWidthBound <= 0.0f || _renderer == null || _textMesh == null)
                return;

            float width = _renderer.bounds.size.x;
            float diff = width - MaxWidthBound;
            if (diff > 0)
            {
                // Scales the size by the overflow ratio: a mesh 5 units wide with MaxWidthBound 4
                // gets 0.8 times its character size.
                _textMesh.characterSize = _textMesh.characterSize * (MaxWidthBound / width);
            }
        }

        public override void OnLanguageChanged(SystemLanguageExtended language)
        {
            OnLanguageChanged();
        }
        protected virtual void OnLanguageChanged()
        {
            if (_renderer == null)
            {
                _renderer = _textMesh.GetComponent<MeshRenderer>();
            }
            if (FontDependent)
            {
                if (!FontDependentOnly)
                    _textMesh.text = "";

                var group = LanguageFontCollector.Current.CurrentFont.Find(FontGroup);
                
                _textMesh.font = null;
                _textMesh.fontSize = group.FontSize;
                _textMesh.font = group.Font;
                _renderer.sharedMaterial = group.Font.material;
            }
            if (!FontDependentOnly)
            {
                UpdateText();
            }
            
            if (UseColor)
            {
                // In edit mode the shared material is tinted; in play mode Renderer.material gives
                // this renderer its own copy, so other meshes using the font material keep their
                // color.
                if (Application.isEditor && !Application.isPlaying)
                    _renderer.sharedMaterial.color = TextColor;
                else
                    _renderer.material.color = TextColor;

            }
        }
    }
}
