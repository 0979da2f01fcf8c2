/*
 * Generic handler signature that carries a Ratio of the type argument.
 */
namespace Brimeto.OBVANEX.FieldApp.Common.Utilities
{
  public delegate void RatioEventHandler<T>(Ratio<T> ratio);
}
