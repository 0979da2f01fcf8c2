/*
 * Holds fixed pixel metrics and shared Tahoma fonts for laying out dialog elements, plus
 * properties that derive widths and a height factor from the screen via the Display utility.
 * ScreenWidth converts the physical screen width to unscaled units, and ElementContentWidth builds
 * on it by removing the content margin from both sides. ScreenHeightScale compares the screen's
 * aspect ratio with 3:4.
 */
using System.Drawing;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public class DialogLayout
    {
        #region Public Constants

        public const int DefaultMargin = 6;

        public const int ElementFrameXMargin = 3;
        public const int HighlightPanelWidth = 4;
        public const int ElementBorderThickness = 1;
        public const int ElementContentXMargin = 7;

        public const int SimpleFormattingMargin = 20;

        public const int LabelTop = 8;
        public const int LabelHeightSmlFont = 10;
        public const int LabelHeight = 16;
        public const int ValueTopWithLabel = 23;
        public const int ValueTopWithoutLabel = 5;
        public const int ValueHeight = 20;

        public const int IconTopMargin = 4;
        public const int IconXMargin = 5;

        public const int SeparatorLineThickness = 1;
        public const int IconSeparatorLength = 18;

        public const int DefaultElementHeight = 32;
        public const int StringElementHeight = 50;
        public const int PositionElementHeight = 40;
        public const int LoginViewElementHeight = 36;
        public const int GroupHeadingHeight = 22;
        public const int GroupLabelTop = 3;

        /// <summary>
        /// The fonts are static, writable fields, so every user shares the same instances, ranging
        /// from 6 to 10 points.
        /// </summary>
        public static Font CopyrightFont = new Font("Tahoma", 6,FontStyle.Regular);

        public static Font SmallerRegularFont = new Font("Tahoma", 7, FontStyle.Regular);
        public static Font SmallRegularFont = new Font("Tahoma", 8, FontStyle.Regular);
        public static Font SmallBoldFont = new Font("Tahoma", 8, FontStyle.Bold);
        public static Font SmallItalicFont = new Font("Tahoma", 8, FontStyle.Italic);

        public static Font MediumRegularFont = new Font("Tahoma", 9, FontStyle.Regular);
        public static Font MediumBoldFont = new Font("Tahoma", 9, FontStyle.Bold);
        public static Font MediumItalicFont = new Font("Tahoma", 9, FontStyle.Italic);

        public static Font LargeItalicFont = new Font("Tahoma", 10, FontStyle.Italic);
        public static Font LargeBoldFont = new Font("Tahoma", 10, FontStyle.Bold);

        #endregion Public Constants

        #region Public Static Methods

        #region Public Static Properties

        public static int ScreenWidth
        {
            get
            {
                // Integer division by the value Display.ScaleX gives for one unit; for example, a
                // width of 480 with a factor of 2 gives 240, and any remainder is dropped.
                return Display.ScreenWidth / Display.ScaleX( 1 );
            }
        }

        public static int ElementFrameTotalXMargin
        {
            get
            {
                // Equals the content margin alone (7), not a sum of the frame, highlight and
                // border constants above.
                return ElementContentXMargin;
            }
        }

        public static int ElementContentWidth
        {
            get
            {
                // The margin is taken off each side, so a 240-unit screen leaves 240 - 14 = 226.
                return ScreenWidth - ElementFrameTotalXMargin * 2;
            }
        }

        public static double ScreenHeightScale
        {
            get
            {
                double w = Display.ScreenWidth;
                double h = Display.ScreenHeight;

                // Same as 0.75 * h / w: a 240x320 portrait screen gives 1.0, and a 320x240
                // landscape screen gives 0.5625.
                return 0.75 / (w/h);
            }
        }


        #endregion Public Static Properties

        #endregion Public Static Methods
    }
}
