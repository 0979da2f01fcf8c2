// Stand-in for Microsoft.WindowsCE.Forms.Message: a window message as message filters see it.
namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        /// <summary>
        /// The message number (WM_...).
        /// </summary>
        public int Msg { get; set; }
    }
}
