using System.Drawing;

namespace Brimeto.OBVANEX.StyleResources
{
    /// <summary>
    /// Named aliases over ColorPaletteBase. Several names share one base colour, for example
    /// MediumGray3 and Step colours map onto the gray_N scale.
    /// </summary>
    public static class ColorPalette
    {
        #region = PROPER COLORS = (Drawing.Color, use the named colors)

        // Black, Blacks, Darks, Grays, Whites, etc...
        public static Color Black = ColorPaletteBase.col_black;
        /// <summary>
        /// The numbered grays run from dark to light in the order DarkGray, MediumGray and then
        /// LightGray, but the digit suffixes do not follow one direction through that order.
        /// </summary>
        public static Color DarkGray = ColorPaletteBase.col_gray_dark_2; // was 30,30,30
        public static Color DarkGray2 = ColorPaletteBase.col_brimeto_gray; // Charcoal, was 50,50,50 (61,61,61)
        public static Color DarkGray3 = ColorPaletteBase.col_gray_9;
        public static Color MediumGray = ColorPaletteBase.col_gray_7; // was 150,150,150  Medium, Tfl.Gray4
        public static Color MediumGray2 = ColorPaletteBase.col_gray_6;  //  Light, Tfl.Gray3, was 200,200,200
        public static Color MediumGray3 = ColorPaletteBase.col_gray_5;        // was 215
        public static Color MediumGray4 = ColorPaletteBase.col_gray_4;
        public static Color LightGray0 = ColorPaletteBase.col_gray_0;
        public static Color LightGray = ColorPaletteBase.col_gray_3; //  Lighter, Tfl.Gray2, was 225
        public static Color LightGray2 = ColorPaletteBase.col_gray_2; //  Lightest, Tfl.Gray1, was 230,230,230
        public static Color LightGray2_5 = ColorPaletteBase.col_gray_1;
        public static Color LightGray3 = ColorPaletteBase.col_gray_light;
        public static Color White = ColorPaletteBase.col_white;   //  was 240,240,240
        /// <summary>
        /// Same RGB as ColorPaletteBase.col_gray_half (249, 249, 251), written out here instead of
        /// referencing that field.
        /// </summary>
        public static Color LightGray3_5 = ColorPaletteBase.rgb(249, 249, 251);       //  240,240,240  LightGray*

        // Semi-new style, simple, only one yellow ( + a little orange )
        public static Color DarkOrange = ColorPaletteBase.col_orange_dark; //  Crust, SystemStyleResources.Tfl.Orange
        public static Color Orange = ColorPaletteBase.col_orange; //  Brimeto Orange, BrimetoOrange, was 245,155,0 (251,108,10) ((251,101,12))
        public static Color DarkYellow = ColorPaletteBase.col_yellow_dark; //  Brimeto Yellow, Tfl.Yellow3, was 245,195,0 (255,170,0)
        public static Color DarkYellow2 = ColorPaletteBase.col_yellow;
        public static Color DarkYellow3 = ColorPaletteBase.col_yellow_light; //  Lightest Brimeto Yellow, it's darker let's be honest
        public static Color LightYellow3 = ColorPaletteBase.col_yellow_pale; //  Lightest Brimeto Yellow, Glaze, was 101
        /// <summary>
        /// Built inline rather than taken from a base field, so it is missing from
        /// ColorPaletteBase.
        /// </summary>
        public static Color LightOrange = ColorPaletteBase.rgb(255, 170, 51); //  Tfl.LightOrange, never used
        // Blues
        public static Color GrayBlue = ColorPaletteBase.col_brimeto_blue; //  Tfl.GrayBlue, for title bar, was (110,125,140) or Tfl.Blue5
        public static Color DarkBlue = ColorPaletteBase.col_blue_dark;
        public static Color MediumBlue = ColorPaletteBase.col_blue;
        public static Color MediumBlue2 = ColorPaletteBase.col_blue_light;  //  Used for stubble, was matte
        public static Color BrightBlue = ColorPaletteBase.col_blue_pale;   //  Lightest Blue, background for statuscolors, etc..., was (210,215,220) (115,160,200)
        public static Color DarkBlueSystem = ColorPaletteBase.rgb(30, 110, 170);   //  for TF stuff, was Tfl.Blue1
        // Reds
        public static Color GrayRed = ColorPaletteBase.col_brimeto_red;
        public static Color DarkRed = ColorPaletteBase.col_red_dark;
        public static Color MediumRed = ColorPaletteBase.col_red;
        public static Color BrightRed = ColorPaletteBase.col_red_light;
        // Green
        public static Color GrayGreen = ColorPaletteBase.col_brimeto_green; //  Tfl.GrayGreen
        public static Color DarkGreen = ColorPaletteBase.col_green_dark;
        public static Color MediumGreen = ColorPaletteBase.col_green;
        public static Color MediumGreen2 = ColorPaletteBase.col_green_light;
        public static Color BrightGreen = ColorPaletteBase.col_green_pale; //  Lightest Brimeto Green, Tfl.Green4

        // Colors for Process Status Printing
        public static Color Step1Color = ColorPaletteBase.col_gray_4;  //  New Lighter Dark Gray (75,75,75), was 100,100,100 (130,130,130)
        public static Color Step2Color = ColorPaletteBase.col_gray_6;  //  New Light Dark Gray (150,150,110), was 110,110,110 (150,150,150)
        public static Color Step3Color = ColorPaletteBase.col_gray_8; //  Lightest Dark Gray, from hsv( 30, 25%, 40%), was 80,80,80 (160,160,160)
        public static Color ShadowColor = ColorPaletteBase.col_gray_9;     //  New Lightest Dark Gray (175,175,175), was 200,200,200 (200,200,200)
        public static Color Markup = ColorPaletteBase.col_markup;               //  pure MAGENTA of course!!!!!

        /// <summary>
        /// Color.Magenta is opaque and matches col_markup's RGB of 255, 0, 255, so it only acts as
        /// transparent where a control keys out magenta.
        /// </summary>
        public static Color Transparent = Color.Magenta;   // This is used all over a lot of areas and it is too Flat Conceptionally

        #endregion
    }

    /// <summary>
    /// Raw RGB definitions. Static fields initialise in textual order, and each one calls rgb, so
    /// the order of the fields does not matter here.
    /// </summary>
    public static class ColorPaletteBase
    {

        /// <summary>
        /// Always returns a fully opaque colour with alpha 255. Values outside 0 to 255 make
        /// Color.FromArgb throw.
        /// </summary>
        public static Color rgb(int red, int green, int blue)
        {
            return System.Drawing.Color.FromArgb(red, green, blue);
        }

        #region = BASE COLORS = (int)System.Drawing.Color.FromArgb()

        // WHITE
        public static Color col_white = rgb(255, 255, 255);

        // GRAY
        public static Color col_gray_half = rgb(249, 249, 251);   // (240,240,240)

        /// <summary>
        /// The gray scale gets darker as the index rises: gray_0 is 234 and gray_10 is 71, then the
        /// dark_N shades continue towards black.
        /// </summary>
        public static Color col_gray_light = rgb(243, 243, 247);

        public static Color col_gray_0 = rgb(234, 234, 239);

        public static Color col_gray_1 = rgb(226, 226, 231);

        public static Color col_gray_2 = rgb(208, 208, 215);

        public static Color col_gray_3 = rgb(191, 191, 198);

        public static Color col_gray_4 = rgb(174, 174, 182);

        public static Color col_gray_5 = rgb(157, 157, 166);

        public static Color col_gray_6 = rgb(140, 139, 150);

        public static Color col_gray_7 = rgb(123, 122, 134);

        public static Color col_gray_8 = rgb(106, 105, 118);

        public static Color col_gray_9 = rgb(89, 88, 104);

        public static Color col_gray_10 = rgb(71, 70, 85);

        public static Color col_brimeto_gray = rgb(54, 53, 69);

        public static Color col_gray_dark_1 = rgb(38, 37, 51);

        public static Color col_gray_dark_2 = rgb(27, 26, 38);

        public static Color col_gray_dark_3 = rgb(11, 10, 18);

        public static Color col_black = rgb(0, 0, 0);

        // BLUE
        public static Color col_brimeto_blue_digital = rgb(0, 63, 135);

        // new
        public static Color col_brimeto_blue_matte = rgb(0, 85, 150);          //  Medium Brimeto Blue, also known as BrimetoBlue (0x005596)

        public static Color col_brimeto_blue_dark = rgb(0, 45, 91);

        public static Color col_brimeto_blue = rgb(0, 67, 123);

        public static Color col_brimeto_blue_mid = rgb(0, 95, 158);

        public static Color col_brimeto_blue_light = rgb(0, 154, 217);

        // GREEN
        public static Color col_brimeto_green = rgb(77, 111, 51);

        //YELLOW
        public static Color col_brimeto_yellow = rgb(255, 190, 0);

        // RED
        public static Color col_brimeto_red = rgb(165, 29, 37);

        // COLOR KEY WORD - Blue colors
        public static Color col_blue = rgb(13, 106, 168);

        public static Color col_blue_light = rgb(25, 124, 182);

        public static Color col_blue_dark = rgb(7, 89, 155);

        public static Color col_blue_pale = rgb(207, 225, 238);

        // COLOR KEY WORD - Green colors
        public static Color col_green = rgb(94, 147, 49);

        public static Color col_green_light = rgb(114, 165, 68);

        public static Color col_green_dark = rgb(74, 130, 31);

        public static Color col_green_pale = rgb(223, 233, 214);

        ///<summary> NOTE: The Primary key Yellow ///</summary>        
        public static Color col_yellow = rgb(255, 190, 0);  // attn: Official Brimeto Yellow(#FFBE00) Was 245,195,0

        /// <summary>
        /// col_yellow_dark (255, 165, 0) has the same RGB as col_orange_light.
        /// </summary>
        public static Color col_yellow_light = rgb(255, 210, 0);

        ///<summary> NOTE: Yellow is tricky and was too orange, therefore this is the new ///</summary>
        public static Color col_yellow_dark = rgb(255, 165, 0);

        ///<summary> NOTE: Lightest yellow should be half of the DarkYellow and has good symmetry to the darkest blue of the blue key family ///</summary>
        public static Color col_yellow_pale = rgb(255, 242, 204);

        // ORANGE
        public static Color col_orange = rgb(255, 139, 0);

        public static Color col_orange_light = rgb(255, 165, 0);

        public static Color col_orange_dark = rgb(255, 110, 0);

        public static Color col_orange_pale = rgb(255, 232, 204);

        // RED
        public static Color col_red = rgb(200, 25, 34);

        public static Color col_red_light = rgb(213, 42, 51);

        public static Color col_red_dark = rgb(188, 9, 17);

        public static Color col_red_pale = rgb(244, 209, 211);

        // COLOR OTHER - (KEY)
        ///<summary> NOTE: Tooled up for speed to pick Markup for a transparency ///</summary>        
        public static Color col_markup = rgb(255, 0, 255);

        #endregion
    }
}
