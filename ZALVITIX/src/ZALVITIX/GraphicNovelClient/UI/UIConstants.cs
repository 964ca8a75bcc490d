/*
 * Central UI constants. Color builds Unity colors from 0–255 channel values through GetColorRGBA,
 * with alpha given separately in the 0–1 range. Overlay, Popups and Screens hold string
 * identifiers, each written as its class name, a dot and the member name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public static class UIConstants
    {
        /// <summary>
        /// Every named color takes only an alpha, so callers can fade one fixed hue without
        /// repeating its channel values.
        /// </summary>
        public static class Color
        {
            public static UnityEngine.Color CoolBlack(float alpha)
            {
                return GetColorRGBA(54, 66, 68, alpha);
            }

            public static UnityEngine.Color SlateGrey(float alpha)
            {
                return GetColorRGBA(90, 91, 96, alpha);
            }

            public static UnityEngine.Color MedGrey(float alpha)
            {
                return GetColorRGBA(129, 131, 138, alpha);
            }

            public static UnityEngine.Color LtBlue(float alpha)
            {
                return GetColorRGBA(203, 220, 228, alpha);
            }

            public static UnityEngine.Color DkBlue(float alpha)
            {
                return GetColorRGBA(0, 132, 159, alpha);
            }

            public static UnityEngine.Color Blue(float alpha)
            {
                return GetColorRGBA(0, 175, 202, alpha);
            }

            public static UnityEngine.Color Green(float alpha)
            {
                return GetColorRGBA(0, 159, 128, alpha);
            }

            public static UnityEngine.Color Yellow(float alpha)
            {
                return GetColorRGBA(245, 208, 14, alpha);
            }

            public static UnityEngine.Color Orange(float alpha)
            {
                return GetColorRGBA(240, 160, 31, alpha);
            }

            public static UnityEngine.Color LtPink(float alpha)
            {
                return GetColorRGBA(244, 160, 190, alpha);
            }

            public static UnityEngine.Color Pink(float alpha)
            {
                return GetColorRGBA(237, 93, 146, alpha);
            }

            public static UnityEngine.Color Red(float alpha)
            {
                return GetColorRGBA(233, 50, 76, alpha);
            }

            public static UnityEngine.Color OfferBlue(float alpha)
            {
                return GetColorRGBA(43, 124, 176, alpha);
            }
            /// <summary>
            /// White with zero alpha rather than black, so blending toward it does not darken
            /// anything.
            /// </summary>
            public static UnityEngine.Color transparent
            {
                get
                {
                    return new UnityEngine.Color(1, 1, 1, 0);
                }
            }

            /// <summary>
            /// Divides the three color channels by 255 but passes alpha through unchanged. Because
            /// the parameters are floats, integer arguments still divide as floats. For example,
            /// LtBlue(0.54f) gives about (0.796, 0.863, 0.894, 0.54).
            /// </summary>
            public static UnityEngine.Color GetColorRGBA(float r, float g, float b, float a)
            {
                return new UnityEngine.Color((r / 255), (g / 255), (b / 255), a);
            }
        }

        public static class Overlay
        {
            public const string Gray = "Overlay.Gray";
        }

        /// <summary>
        /// The identifier strings must stay unique, and each one matches the path to its own
        /// constant.
        /// </summary>
        public static class Popups
        {
            public const string BookStoreRestart = "Popups.BookStoreRestart";
            public const string ChapterSelection = "Popups.ChapterSelection";
            public const string ChapterEnd = "Popups.ChapterEnd";
            public const string ChapterReward = "Popups.ChapterReward";
            public const string OutOfDiamonds = "Popups.OutOfDiamonds";
            public const string OutOfKeys = "Popups.OutOfKeys";
            public const string IAPResult = "Popups.IAPResult";
            public const string ConfirmationDialog = "Popups.ConfirmationDialog";
            public const string Settings = "Popups.Settings";
            public const string ConfirmCurrency = "Popups.ConfirmCurrency";
        }

        public static class Screens
        {
            public const string BookLoading = "Screens.BookLoading";
            public const string BookStore = "Screens.BookStore";
            public const string Shop = "Screens.Shop";
        }
    }
}
