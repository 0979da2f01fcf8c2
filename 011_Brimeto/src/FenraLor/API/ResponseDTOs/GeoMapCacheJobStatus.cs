/*
 * Map cache job states. Error is zero, so default values read as Error.
 */
namespace FenraLor.API.ResponseDTOs
{
  public enum GeoMapCacheJobStatus
  {
    Error,
    InProgress,
    Complete,
  }
}
