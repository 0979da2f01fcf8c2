/*
 * A List of SVDetails that adds nothing, so it behaves exactly as that list.
 */
using System.Collections.Generic;

namespace GNSSServerProxy.ActiveGNSS
{
	public class SVDetailCollection : List<SVDetails>
	{
	}
}
