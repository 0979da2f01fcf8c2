// Stand-in for Microsoft.WindowsCE.Forms.InputMethod: one way of entering text on the soft keyboard.
namespace Microsoft.WindowsCE.Forms
{
    public class InputMethod
    {
        internal InputMethod(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
