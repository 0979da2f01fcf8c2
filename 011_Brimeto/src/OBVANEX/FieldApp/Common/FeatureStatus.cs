/*
 * Flag values 1, 2, 4 and 8 combine bitwise, and zero has no name.
 */
using System;

namespace Brimeto.OBVANEX.FieldApp.Common
{
  [Flags]
  public enum FeatureStatus
  {
    NotUpdated = 1,
    Updated = 2,
    Collected = 4,
    Synchronized = 8
  }
}
