// Stand-in for the receiver driver framework's driver identity contract (Brimeto.Ssi), outside code not in the repository.
using System;

namespace Brimeto.Ssi
{
    public interface IDriverInformation
    {
        Guid UniqueId { get; }
        string DisplayName { get; }
        string Version { get; }
        string Copyright { get; }
        string LicenseName { get; }
    }
}
