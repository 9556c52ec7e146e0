/*
 * Holds shared WPF brushes, font sizes, weights and decorations: text box backgrounds that flag
 * invalid entries, and three tiers of print styling for page titles, subtitles and body text.
 */
using System.Windows;
using System.Windows.Media;

namespace LordaTra
{
    public static class GlobalConstants
    {
        // Text box backgrounds: normal, and for an entry that is not valid
        public static readonly Brush defaultBackground = Brushes.White;
        public static readonly Brush cautionBackground = Brushes.Khaki;

        // Print styles (items are placed 15 units apart, groups 30)
        public static readonly double pageTitleSize = 24.0;
        public static readonly Brush pageTitleColor = Brushes.Black;
        public static readonly FontWeight pageTitleFontweight = FontWeights.Bold;
        public static readonly TextDecorationCollection pageTitleTextdecoration = TextDecorations.Underline;

        /// <summary>
        /// Subtitles keep the title's color, weight and underline and differ only in size.
        /// </summary>
        public static readonly double pageSubtitleSize = 14.0;
        public static readonly Brush pageSubtitleColor = Brushes.Black;
        public static readonly FontWeight pageSubtitleFontweight = FontWeights.Bold;
        public static readonly TextDecorationCollection pageSubtitleTextdecoration = TextDecorations.Underline;

        /// <summary>
        /// Body text and items share this size; items differ only by the SemiBold weight.
        /// </summary>
        public static readonly double pageTextSize = 11.0;
        public static readonly FontWeight pageItemFontweight = FontWeights.SemiBold;
    }
}
