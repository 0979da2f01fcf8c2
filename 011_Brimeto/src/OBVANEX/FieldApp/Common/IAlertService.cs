/*
 * Shows alerts with an optional acknowledgement callback. Confirm reports a boolean through its
 * callback instead of returning one.
 */
using System;

namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface IAlertService
  {
    void Show(string title, string message);
    void Show(string title, string message, Action onResponse);
    void Confirm(string title, string message, Action<bool> onResponse);
  }
}
