/*
 * Names three keyboard layouts as enum values, numbered from zero in order.
 */
namespace Brimeto.OBVANEX.Keyboard
{
	public enum KeyboardLayout
	{
		Qwerty,
		Abcdef,
		Numeric
	}
}
