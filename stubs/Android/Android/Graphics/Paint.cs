// Stand-in for Mono.Android's Android.Graphics.Paint: how drawing is done, here only its flags.
using System;

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2
    }

    public class Paint
    {
        public Paint(PaintFlags flags)
        {
            Flags = flags;
        }

        public PaintFlags Flags { get; set; }
    }
}
