/*
 * Maps UI areas such as status badges, toolbars, buttons, lists, tabs, forms, login and the
 * hamburger menu to colours. The nested static classes form the lookup path, for example
 * Styles.Button.Primary.Hover. Most fields copy a Color from ColorPaletteBase or from
 * ColorPalette, which itself draws on ColorPaletteBase. Because Color is a struct, each value is
 * fixed when its own nested class initializes, so later changes to a palette field do not reach a
 * style that has already been read.
 */
using System.Drawing;

namespace Brimeto.OBVANEX.StyleResources
{
    public static class Styles
    {
        #region - OFFICIAL COLORS AND VARIABLES -

        #region - Official StyleGuide Script -
        /// <summary>
        /// Brand.Background is col_brimeto_blue (0, 67, 123), hex "00437B". LoginColors.Background
        /// copies it.
        /// </summary>
        public static class Brand
        {
            ///<summary> Brimeto Gray-blue </summary>
            public static Color Background = ColorPaletteBase.col_brimeto_blue;
        }
        ///<summary> Used on anything that needs some status color on it </summary>
        public static class Status
        {
            /// <summary>
            /// The neutral state puts light gray (191, 191, 198) behind near-black (27, 26, 38)
            /// text. It is the only status here without white text.
            /// </summary>
            public static class None
            {
                public static Color Background = ColorPaletteBase.col_gray_3;
                public static Color Text = ColorPaletteBase.col_gray_dark_2;
            }
            public static class Valid  // Blue?
            {
                public static Color Background = ColorPaletteBase.col_blue_dark;
                public static Color Text = ColorPaletteBase.col_white;
            }
            public static class Warning
            {
                public static Color Background = ColorPaletteBase.col_orange;
                public static Color Text = ColorPaletteBase.col_white;
            }
            public static class Danger
            {
                public static Color Background = ColorPaletteBase.col_red;
                public static Color Text = ColorPaletteBase.col_white;
            }
            /// <summary>
            /// Critical uses (213, 42, 51), a lighter red than Danger's (200, 25, 34). Its text
            /// field is named TextColor rather than Text.
            /// </summary>
            public static class Critical
            {
                public static Color Background = ColorPaletteBase.col_red_light;
                public static Color TextColor = ColorPaletteBase.col_white;
            }
        }
        /// <summary>
        /// Default is the near-white (243, 243, 247). Action is a dark bar of (54, 53, 69) with
        /// white text, and a press lightens it to (157, 157, 166).
        /// </summary>
        public static class ToolBar // toolbar, MDIs, statusbars, etc... 
        {
            public static class Default
            {
                public static Color Background = ColorPalette.LightGray3;
            }
            public static class Action
            {
                public static Color Pressed = ColorPalette.MediumGray3;
                public static Color Separator = ColorPalette.MediumGray2;
                public static Color Text = ColorPalette.White;
                public static Color Background = ColorPalette.DarkGray2;
            }
        }
        public static class Button
        {
            /// <summary>
            /// Normal (255, 190, 0) equals col_yellow. Hover raises green to 210 and press drops it
            /// to 165.
            /// </summary>
            public static class CallToAction
            {
                public static Color Normal = ColorPaletteBase.col_brimeto_yellow;
                public static Color Pressed = ColorPaletteBase.col_yellow_dark;
                public static Color Hover = ColorPaletteBase.col_yellow_light;
                public static Color Text = ColorPaletteBase.col_brimeto_gray;
                /// <summary>
                /// Font takes the object DefinedFonts.H1 holds when this class initializes, so
                /// editing its properties affects every holder of that object.
                /// </summary>
                public static DefinedFont Font = DefinedFonts.H1;
            }
            /// <summary>
            /// Primary goes from (13, 106, 168) to (25, 124, 182) on hover and (7, 89, 155) on
            /// press.
            /// </summary>
            public static class Primary
            {
                public static Color Normal = ColorPaletteBase.col_blue;
                public static Color Hover = ColorPaletteBase.col_blue_light;
                public static Color Pressed = ColorPaletteBase.col_blue_dark;
                public static Color Text = ColorPaletteBase.col_white;
                public static DefinedFont Font = DefinedFonts.H1;
            }
            /// <summary>
            /// Default has no Font field. Its gray (54, 53, 69) darkens to (38, 37, 51) when
            /// pressed and lightens to (71, 70, 85) on hover.
            /// </summary>
            public static class Default
            {
                public static Color Normal = ColorPaletteBase.col_brimeto_gray;
                public static Color Pressed = ColorPaletteBase.col_gray_dark_1;
                public static Color Hover = ColorPaletteBase.col_gray_10;
                public static Color Text = ColorPaletteBase.col_white;
            }
        }
        // Formerly 'Special' when we had hamburger menus
        public static class List
        {
            /// <summary>
            /// Unselected equals Background (208, 208, 215), so only Selected (243, 243, 247) and
            /// Pressed (157, 157, 166) stand out.
            /// </summary>
            public static class Default
            {
                public static Color Background = ColorPalette.LightGray2;
                public static Color Pressed = ColorPalette.MediumGray3;
                public static Color Selected = ColorPalette.LightGray3;
                public static Color Unselected = ColorPalette.LightGray2;
            }
            public static class Item // Formerly 'Special'
            {
                /// <summary>
                /// ColorPalette.Transparent is the named, opaque Color.Magenta, a key colour rather
                /// than alpha. Color equality also compares names, so Color.Magenta == col_markup
                /// is false; compare with ToArgb().
                /// </summary>
                public static Color Background = ColorPalette.Transparent;
                public static Color Pressed = ColorPalette.LightGray2;
                public static Color Selected = ColorPalette.White;
                public static Color Unselected = ColorPalette.Transparent;
            }
            /// <summary>
            /// The popup is white, and only the selected row turns gray (157, 157, 166).
            /// </summary>
            public static class FeatureTypeListPopup
            {
                public static Color Selected = ColorPalette.MediumGray3;
                public static Color Unselected = ColorPalette.White;
                public static Color Background = ColorPalette.White;
            }
        }
        /// <summary>
        /// Dark is the only variant. The Contrast fields give an alternative background and
        /// foreground pair for each state.
        /// </summary>
        public static class Tab  // Gray scale only...  Unless the Tab becomes contextual to something.
        {
            public static class Dark
            {
                public static class Unselected
                {
                    public static Color Foreground = ColorPalette.White;
                    public static Color ContrastForeground = ColorPalette.White;
                    public static Color Background = ColorPalette.DarkGray;
                    public static Color ContrastBackground = ColorPalette.DarkGray2;
                }
                /// <summary>
                /// Selected shows dark text on (234, 234, 239), the same colour as
                /// Baseview.Background.
                /// </summary>
                public static class Selected
                {
                    public static Color Foreground = ColorPalette.DarkGray;
                    public static Color ContrastForeground = ColorPalette.DarkGray;
                    public static Color Background = ColorPalette.LightGray0;
                    public static Color ContrastBackground = ColorPalette.LightGray;
                }
                /// <summary>
                /// MouseOver swaps Unselected's two backgrounds, so Background becomes (54, 53, 69)
                /// and ContrastBackground (27, 26, 38). It sets no foreground.
                /// </summary>
                public static class MouseOver
                {
                    public static Color ContrastBackground = ColorPalette.DarkGray;
                    public static Color Background = ColorPalette.DarkGray2;
                }
            }
        }
        ///<summary> Most of the UI that the user sees on a daily basis is a BaseView background surface color </summary>
        public static class Baseview
        {
            public static Color Background = ColorPalette.LightGray0;
        }
        ///<summary> Mobile form styles, used for colors with Onscreen Forms </summary>
        public static class Form   // If it looks like me, then it is probably a Form something
        {
            /// <summary>
            /// Form.Background (208, 208, 215) is also the selected form tab background and the
            /// element divider colour, so those blend into the form.
            /// </summary>
            public static Color Background = ColorPalette.LightGray2;
            public static class Tab
            {
                /// <summary>
                /// Both text states are (123, 122, 134), so tab selection shows only through the
                /// background.
                /// </summary>
                public static class Text
                {
                    public static Color Unselected = ColorPalette.MediumGray;
                    public static Color Selected = ColorPalette.MediumGray;
                }
                public static class Background
                {
                    public static Color Unselected = ColorPalette.MediumGray3;
                    public static Color Selected = ColorPalette.LightGray2;
                }
            }
            # region - Start to pull out all of the little form stuff
            /// <summary>
            /// Form.Tab, Form.Element and Form.Element.Group each hold a nested class named
            /// Background, while Form.Background is a field, so references need the full path.
            /// </summary>
            public static class Element
            {
                public static Color Divider = ColorPalette.LightGray2;
                public static class RangeFinderButton
                {
                    public static Color Background = ColorPalette.LightGray3_5;
                    public static Color Pressed = ColorPalette.MediumGray3;
                }
                public static class Group
                {
                    public static class Heading   // Folder, the Group header background color
                    {
                        public static Color Background = ColorPalette.MediumGray;
                        public static Color Text = ColorPalette.White;
                    }
                    public static class Background   // 'background' is a confusing

                    {
                        /// <summary>
                        /// Matches Element.Background.Readonly and Value.Placeholder, all (191,
                        /// 191, 198).
                        /// </summary>
                        public static Color Readonly = ColorPalette.LightGray;
                    }
                }
                /// <summary>
                /// Active matches Status.Valid.Background (7, 89, 155), and Error matches
                /// Status.Critical.Background (213, 42, 51).
                /// </summary>
                public static class Statusbars
                {
                    public static Color Active = ColorPalette.DarkBlue;
                    public static Color Error = ColorPalette.BrightRed;
                }
                /// <summary>
                /// Pressed and Unselected are both (249, 249, 251), so pressing an unselected
                /// element shows no colour change. Selected and Active are white.
                /// </summary>
                public static class Background
                {
                    public static Color Pressed = ColorPalette.LightGray3_5;
                    public static Color Unselected = ColorPalette.LightGray3_5;
                    public static Color Selected = ColorPalette.White;
                    public static Color Readonly = ColorPalette.LightGray;
                    public static Color Active = ColorPalette.White;
                }
                public static class Label
                {
                    public static Color Unselected = ColorPalette.DarkGray;
                    public static Color Selected = ColorPalette.DarkGray;
                    /// <summary>
                    /// Readonly labels use (140, 139, 150), lighter than the near-black (27, 26,
                    /// 38) shared by the other two states.
                    /// </summary>
                    public static Color Readonly = ColorPalette.MediumGray2;
                }
                public static class Value
                {
                    public static Color Normal = ColorPalette.DarkBlue;
                    /// <summary>
                    /// This field is spelled ReadOnly, but Label and Background use Readonly. C#
                    /// names are case-sensitive, so each must be written as declared.
                    /// </summary>
                    public static Color ReadOnly = ColorPalette.DarkGray;
                    public static Color Placeholder = ColorPalette.LightGray;
                }
            }

            #endregion
        }
        /// <summary>
        /// Colors for the Login view
        /// </summary>
        public static class LoginColors
        {
            public static Color TextBoxBackground = ColorPaletteBase.col_blue_light;
            /// <summary>
            /// Reading this runs Brand's initializer and copies its value, so a later reassignment
            /// of Brand.Background leaves this unchanged.
            /// </summary>
            public static Color Background = Styles.Brand.Background;
            public static Color EntryTextColor = ColorPaletteBase.col_white;
            public static Color SigningInTextColor = ColorPaletteBase.col_white;
            public static Color PrimaryTextColor = ColorPaletteBase.col_white;
        }
        /// <summary>
        /// The pressed user panel lightens to (25, 124, 182), while pressed menu items darken to
        /// (7, 89, 155) with white text.
        /// </summary>
        public static class HamburgerMenuColors
        {
            public static Color TitleBackground = ColorPaletteBase.col_brimeto_blue;
            public static Color UserPanelBackground = ColorPaletteBase.col_blue_dark;
            public static Color UserPanelForeground = ColorPaletteBase.col_white;
            public static Color UserPanelPressedBackground = ColorPaletteBase.col_blue_light;
            public static Color UserPanelPressedForeground = ColorPaletteBase.col_white;
            public static Color HeadingForeground = ColorPaletteBase.col_blue_dark;
            public static Color Background = ColorPaletteBase.col_white;
            public static Color PressedBackground = ColorPaletteBase.col_blue_dark;
            public static Color PressedForeground = ColorPaletteBase.col_white;
            public static Color Foreground = ColorPaletteBase.col_brimeto_gray;
            /// <summary>
            /// Disabled items show light gray (208, 208, 215) on the white menu Background.
            /// </summary>
            public static Color DisabledForeground = ColorPaletteBase.col_gray_2;
        }

        #endregion

        #endregion
    }
}
