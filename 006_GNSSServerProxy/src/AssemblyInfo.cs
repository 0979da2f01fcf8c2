using System.Reflection;

namespace GNSSServerProxy
{
	static public class AssemblyInfo
	{
		static public Assembly Assembly { get { return Assembly.GetExecutingAssembly(); } } 
	}
}
