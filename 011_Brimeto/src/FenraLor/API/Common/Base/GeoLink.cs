/*
 * Holds one link of a resource: its target address and its relation name.
 */
namespace FenraLor.API.Common.Base
{
    public class GeoLink
    {
        public string HRef { get; set; }
        public string Rel { get; set; }
    }
}
