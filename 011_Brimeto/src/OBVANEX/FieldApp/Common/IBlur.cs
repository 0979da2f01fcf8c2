/*
 * Takes a byte array and returns a byte array.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
    public interface IBlur
    {
        byte[] DoBlur(byte[] data);
    }
}
