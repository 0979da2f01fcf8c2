/*
 * Looks up a resource's link address by relation name, ignoring case.
 */
using System;
using System.Linq;
using FenraLor.API.Common.Base;

namespace FenraLor.API.Common.Base
{
    public static class GeoLinkResourceExtensions
    {
        public static string GetSelfUri(this IGeoLinkResource resource)
        {
            return resource.GetUri("self");
        }

        public static string GetUri(this IGeoLinkResource resource, string rel)
        {
            // Gives null when no link matches and throws when two or more do.
            return resource.Links.Where(l => l.Rel.Equals(rel, StringComparison.OrdinalIgnoreCase)).Select(l => l.HRef).SingleOrDefault();
        }
    }
}
