using System.Drawing;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// The colours a button is drawn with.
    /// </summary>
    public class ButtonScheme
    {
        public Color Background { get; set; }
        public Color BackgroundDisabled { get; set; }
        public Color BackgroundSelected { get; set; }
        public Color DarkBorder { get; set; }
        public Color LightBorder { get; set; }
    }

    /// <summary>
    /// The colours of a button on a form.
    /// </summary>
    public class FormButtonScheme : ButtonScheme
    {
        public FormButtonScheme()
        {
            Background = Color.FromArgb(235, 235, 235);
            BackgroundDisabled = Color.FromArgb(200, 200, 200);
            BackgroundSelected = TColor.MediumBlue2;
            DarkBorder = TColor.DarkGray2;
            LightBorder = Color.White;
        }
    }
}
