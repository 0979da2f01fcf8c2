/*
 * Progress sink whose only member accepts a message string.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface IProgress
  {
    void SetMessage(string message);
  }
}
