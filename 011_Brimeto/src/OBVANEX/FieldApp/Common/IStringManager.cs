/*
 * Looks up strings by name, optionally with params format arguments.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface IStringManager
  {
    string GetString(string name);
    string GetString(string name, params object[] list);
  }
}
