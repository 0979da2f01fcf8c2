/*
 * Disposable manager that loads a configuration by an optional Guid and installs options by code.
 */
using System;
using GalaSoft.MvvmLight;

namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface IRealtimeConfigurationManager : IDisposable
  {
    void LoadConfiguration(Guid? configurationID);

    void InstallOption(string code);
  }
}
