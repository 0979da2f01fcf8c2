/*
 * Supplies the program's palette as static read-only properties, with no fields and nothing to
 * set. Each getter builds or fetches its color again on every call. Some colors come from TColor,
 * and the rest are opaque literal RGB values from Color.FromArgb. Several Start/End pairs hold the
 * same values.
 */
using System.Drawing;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    /// <summary>
    /// Contains the List of defined colors used accross the TDM Project
    /// Use this class to set your Colors
    /// </summary>
    public class ColorScheme
    {
        /// <summary>
        /// Its partner ButtonEnd is 50 lower on every channel (230 against 180).
        /// </summary>
        public static Color ButtonStart
        {
            get { return Color.FromArgb(230, 230, 230); }
        }

        public static Color ButtonEnd
        {
            get { return Color.FromArgb(180, 180, 180); }
        }

        public static Color ButtonPressed
        {
            get { return TColor.MediumBlue2; }
        }

        public static Color ActionBarSeparator
        {
            get { return TColor.MediumGray2; }
        }

        public static Color ActionBarTitle
        {
            get { return Color.White; }
        }

        public static Color ActionBarBackground
        {
            get { return TColor.DarkGray2; }
        }

        /// <summary>
        /// DialogBackground, ElementBackground and ElementReadOnlyBackground pairs all return 240
        /// then 220, so changing one pair leaves the others as they are.
        /// </summary>
        public static Color DialogBackgroundStart
        {
            get { return Color.FromArgb(240, 240, 240); }
        }

        public static Color DialogBackgroundEnd
        {
            get { return Color.FromArgb(220, 220, 220); }
        }

        public static Color ElementBackgroundStart
        {
            get { return Color.FromArgb(240, 240, 240); }
        }

        public static Color ElementBackgroundEnd
        {
            get { return Color.FromArgb(220, 220, 220); }
        }

        public static Color ElementReadOnlyBackgroundStart
        {
            get { return Color.FromArgb(240, 240, 240); }
        }

        public static Color ElementReadOnlyBackgroundEnd
        {
            get { return Color.FromArgb(220, 220, 220); }
        }

        public static Color ElementBorder
        {
            get { return Color.FromArgb(165, 165, 165); }
        }

        /// <summary>
        /// This matches the 220 of the End colors above, but it is a separate literal.
        /// </summary>
        public static Color ElementInternalDivider
        {
            get { return Color.FromArgb(220, 220, 220); }
        }

        /// <summary>
        /// This returns the same TColor.DarkBlue as ElementActiveHighlight, so the two must be
        /// edited separately.
        /// </summary>
        public static Color ElementValueText
        {
            get { return TColor.DarkBlue; }
        }

        public static Color ElementStaticValueText
        {
            get { return Color.Black; }
        }

        public static Color ElementActiveHighlight
        {
            get { return TColor.DarkBlue; }
        }

        public static Color ElementReadOnlyField
        {
            get { return Color.FromArgb(230, 230, 230); }
        }

        /// <summary>
        /// LoginTrialButtonBackground is 45 lighter on each channel than this background (85
        /// against 40).
        /// </summary>
        public static Color LoginViewBackground
        {
            get { return Color.FromArgb(40, 40, 40); }
        }

        public static Color LoginElementActiveHighlight
        {
            get { return Color.FromArgb(255, 210, 0); }
        }

        public static Color LoginTrialButtonBackground
        {
            get { return Color.FromArgb(85, 85, 85); }
        }

        public static Color ElementErrorHighlight
        {
            get { return Color.Red; }
        }

        public static Color FeatureTypeListPopupBackground
        {
            get { return Color.FromArgb(245, 245, 245); }
        }

        /// <summary>
        /// Equal channels give a neutral gray. PositionElementCollected below is the only literal
        /// here whose channels differ widely.
        /// </summary>
        public static Color PositionElementNotCollected
        {
            get { return Color.FromArgb(167, 167, 167); }
        }

        public static Color PositionElementCollected
        {
            get { return Color.FromArgb(45, 112, 10); }
        }
    }
}
