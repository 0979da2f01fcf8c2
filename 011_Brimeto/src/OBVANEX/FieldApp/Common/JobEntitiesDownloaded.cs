/*
 * Handler signature that identifies the downloaded job by its Guid.
 */
using System;

namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void JobEntitiesDownloadedEventHandler(Guid jobID);
}
