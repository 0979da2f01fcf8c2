/*
 * Marks resources that carry a settable sequence of GeoLink entries.
 */
using System.Collections.Generic;

namespace FenraLor.API.Common.Base
{
  public interface IGeoLinkResource
  {
    IEnumerable<GeoLink> Links { get; set; }
  }
}
