/*
 * Console-like output with a plain WriteLine, a format-argument WriteLine, and a clear call.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface ITestOutput
  {
    void WriteLine(string line);
    void WriteLine(string format, params object[] args);
    void ConsoleClear();
  }
}
