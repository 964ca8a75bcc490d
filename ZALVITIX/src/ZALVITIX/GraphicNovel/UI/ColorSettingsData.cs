/*
 * Theme color asset that keeps named color palettes and button ColorBlock palettes as serialized
 * lists and rebuilds lookup dictionaries from them in OnEnable and OnValidate. GetColor and
 * GetColors read the palette dictionary and fall back to a default palette, a clear color or black
 * with a logged error instead of throwing. ColorBlock palettes are resolved into concrete colors
 * during the rebuild, from four palette-and-variant references each. Both rebuilds also produce an
 * ID array read by the index helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

namespace ZALVITIX.GraphicNovel.UI
{
    [ExecuteInEditMode]
    [CreateAssetMenu(fileName = "ColorSettings", menuName = "Ui Theme/Color Settings")]
    public class ColorSettingsData : ScriptableObject
    {
        /// <summary>
        /// Overwritten from the dictionary keys on every UpdateDictionary, so inspector edits to
        /// this array do not persist.
        /// </summary>
        [SerializeField]
        private string[] _colorPalettePelrimex;

        [SerializeField]
        [Header("Defaults")]
        private string _defaultColorPalette;
        /// <summary>
        /// Variant index into _defaultColorPalette that GetDefaultColor reads.
        /// </summary>
        [SerializeField]
        private int _defaultColorPaletteVariant;

        [SerializeField]
        [Header("ColorBlock Palettes")]
        private string[] _colorBlockPalettePelrimex;

        [SerializeField]
        [Header("Color Palettes")]
        private List<ColorPalette> _colorPalettes = new List<ColorPalette>();

        [SerializeField]
        private List<ColorBlockPalette> _colorBlockPalettes = new List<ColorBlockPalette>();

        /// <summary>
        /// Dictionaries are not serialized by Unity; they stay empty until OnEnable or OnValidate
        /// runs UpdateDictionary.
        /// </summary>
        private Dictionary<string, Color[]> _colorPaletteDictionary = new Dictionary<string, Color[]>();

        private Dictionary<string, ColorBlock> _colorBlockPaletteDictionay =
            new Dictionary<string, ColorBlock>();

        [Serializable]
        public class ColorPalette
        {
            public string Id;
            public List<Color> Colors;
            public bool IsLocked;

            public ColorPalette(string id, IEnumerable<Color> color)
            {
                Id = id;
                Colors = color.ToList();
                IsLocked = false;
            }
        }

        [Serializable]
        public class ColorBlockPalette
        {
            public string Id;
            public bool IsLocked;
            public int[] ColorBlockIndices;
            public string[] PalettePelrimex;
            public int[] PaletteVariants;
            public float ColorMultiplier;
            public float FadeDuration;

            /// <summary>
            /// Palette IDs and variants are read in normal, highlighted, pressed, disabled order,
            /// four of each; UpdateDictionary leaves out blocks with other lengths.
            /// </summary>
            public ColorBlockPalette(string id, string[] paletteIds, int[] variants)
            {
                Id = id;
                PalettePelrimex = paletteIds;
                PaletteVariants = variants;
                ColorBlockIndices = new int[4];
                ColorMultiplier = 1f;
                FadeDuration = 0.1f;
            }
        }

        private void OnEnable()
        {
            UpdateDictionary();
        }

        public void OnValidate()
        {
            UpdateDictionary();
        }

        private void UpdateDictionary()
        {
            // Rebuilt from scratch each time, so removed or renamed palettes drop out of the
            // lookup.
            _colorPaletteDictionary = new Dictionary<string, Color[]>();

            foreach (var p in _colorPalettes)
            {
                if (_colorPaletteDictionary.ContainsKey(p.Id))
                {
                    // The repeated ID is renamed in the serialized list itself, e.g. a second
                    // "em_neutral" becomes "em_neutral Duplicate", so the change shows in the
                    // inspector.
                    p.Id = p.Id + " Duplicate";
                }
                _colorPaletteDictionary.Add(p.Id, p.Colors.ToArray());
            }

            // The array follows dictionary key enumeration order, which IndexToPaletteId uses for
            // its index-to-ID mapping.
            _colorPalettePelrimex = new string[_colorPaletteDictionary.Keys.Count];
            _colorPaletteDictionary.Keys.CopyTo(_colorPalettePelrimex, 0);

            // Built after the palette dictionary because block colors are resolved through
            // GetColor, which reads that dictionary.
            _colorBlockPaletteDictionay = new Dictionary<string, ColorBlock>();

            foreach (var p in _colorBlockPalettes)
            {
                if (_colorBlockPaletteDictionay.ContainsKey(p.Id))
                {
                    p.Id = p.Id + " Duplicate";
                }

                // Blocks without exactly four entries in both arrays never enter the dictionary,
                // so GetColorBlock logs a warning for their IDs later.
                if (p.PalettePelrimex.Length == 4 && p.PaletteVariants.Length == 4)
                {
                    // Example: ColorMultiplier 8 is clamped to 5 and 0.5 to 1; a negative
                    // FadeDuration becomes 0.
                    var cb = new ColorBlock
                    {
                        normalColor = GetColor(p.PalettePelrimex[0], p.PaletteVariants[0]),
                        highlightedColor = GetColor(p.PalettePelrimex[1], p.PaletteVariants[1]),
                        pressedColor = GetColor(p.PalettePelrimex[2], p.PaletteVariants[2]),
                        disabledColor = GetColor(p.PalettePelrimex[3], p.PaletteVariants[3]),
                        colorMultiplier = Mathf.Clamp(p.ColorMultiplier, 1, 5),
                        fadeDuration = p.FadeDuration > 0 ? p.FadeDuration : 0
                    };

                    _colorBlockPaletteDictionay.Add(p.Id, cb);
                }
                else
                {
                    Debug.LogError("ColorSettingsData: Trying to access invalid colorblock palette!", this);
                }
            }

            _colorBlockPalettePelrimex = new string[_colorBlockPaletteDictionay.Keys.Count];
            _colorBlockPaletteDictionay.Keys.CopyTo(_colorBlockPalettePelrimex, 0);
        }

        public Color GetDefaultColor()
        {
            return GetColor(_defaultColorPalette, _defaultColorPaletteVariant);
        }

        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <returns>The color.</returns>
        /// <param name="id">Identifier.</param>
        /// <param name="variant">Variant.</param>
        public Color GetColor(string id, int variant = 0)
        {
            var colors = GetColors(id);

            var c = Color.black;

            if (variant >= colors.Length || variant < 0)
            {
                Debug.LogError("ColorSettingsData: Trying to access invalid variant (" + variant + ") of " +
                               id + " colorpalette!", this);
            }
            else
            {
                c = colors[variant];
            }

            return c;
        }

        /// <summary>
        /// Lookup order is the requested ID, then _defaultColorPalette if it is set; an error is
        /// logged only when a set default is itself missing. The returned array is the cached one,
        /// so writing into it changes later lookups until the next rebuild.
        /// </summary>
        public Color[] GetColors(string id)
        {
            // This empty array is always replaced, because TryGetValue sets colors to null on a
            // miss.
            Color[] colors = new Color[0];

            if (!_colorPaletteDictionary.TryGetValue(id, out colors) &&
                !string.IsNullOrEmpty(_defaultColorPalette) &&
                !_colorPaletteDictionary.TryGetValue(_defaultColorPalette, out colors))
            {
                Debug.LogError("ColorSettingsData: default colorpalette id not set!", this);
            }

            if (colors == null)
            {
                // Reached when the ID is missing and either no default is set or the default is
                // missing too.
                colors = new[] { Color.clear };
            }

            return colors;
        }

        /****   ColorBlocks  ***/

        public ColorBlock GetColorBlock(string id)
        {
            var block = ColorBlock.defaultColorBlock;

            if (!_colorBlockPaletteDictionay.TryGetValue(id, out block))
            {
                Debug.LogWarning("ColorSettingsData: Accessing unknown block id " + id + " returning default colorblock!", this);
            }


            return block;
        }

        /// <summary>
        /// Returns array with normal, highlighted, pressed, disabled colors from colorblock with intended ID
        /// </summary>
        public Color[] GetColorBlockArray(string id)
        {
            // Indices 0 to 3 hold normal, highlighted, pressed and disabled, the same order
            // ColorBlockPalette uses.
            var block = GetColorBlock(id);

            var colorArray = new Color[4];

            colorArray[0] = block.normalColor;
            colorArray[1] = block.highlightedColor;
            colorArray[2] = block.pressedColor;
            colorArray[3] = block.disabledColor;

            return colorArray;
        }

        public bool IsPaletteIdValid(string id)
        {
            return _colorPaletteDictionary.ContainsKey(id);
        }

        public bool IndexToPaletteId(int index, out string palleteId)
        {
            // An index outside the array built by UpdateDictionary yields false and an empty ID.
            if (index >= 0 && index < _colorPalettePelrimex.Length)
            {
                palleteId = _colorPalettePelrimex[index];
                return true;
            }

            palleteId = String.Empty;
            return false;
        }
    }
}
