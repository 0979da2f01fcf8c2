/*
 * Extends IGNSSEngine with a PositionFiltering value, announced through PositionFilteringChanged,
 * and a filter that InstallFilter can replace.
 */
using Brimeto.BRANELOR.GalneNix.CoralReef;
using Brimeto.BRANELOR.GalneNix.Oyster;

namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity
{
	public interface IGNSSEngineAdapter : IGNSSEngine
	{
		event ProtectedEventHandler<PositionFilteringType> PositionFilteringChanged;
		PositionFilteringType PositionFiltering { get; }
		IGNSSEngineAdapterFilter Filter { get; }
		void InstallFilter(IGNSSEngineAdapterFilter filter);
	}
}
