/*
 * Holds an EntityDefinition together with a settable IsMorePanel flag.
 */
using Brimeto.MGISSDK.Data.Field;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	public class CollectPanel
	{
		public EntityDefinition EntityDefinition { get; set; }
		public bool IsMorePanel { get; set; }
	}
}
