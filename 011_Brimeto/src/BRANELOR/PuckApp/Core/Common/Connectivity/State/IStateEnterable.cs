/*
 * Entry hooks for states, one without a parameter and one taking a single typed parameter.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
	public interface IStateEnterable
	{
		void Entered();
	}
	
	public interface IStateEnterable<TParam>
	{
		void Entered(TParam parameter);
	}
}
