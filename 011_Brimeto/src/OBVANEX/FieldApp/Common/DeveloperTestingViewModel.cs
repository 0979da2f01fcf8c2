/*
 * Runs the coordinate system tests each time the screen is initialized and shows their output as
 * text. The tests write through ITestOutput on a worker thread. Each line is logged and then
 * appended to ConsoleOutput on the main thread, so the bound property changes only there.
 */
using System;
using System.Threading;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.FieldApp.Common.Tests;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	public class DeveloperTestingViewModel : ViewModelBaseEx , ITestOutput
	{
		public void RunTests()
		{
            var thread = new Thread(() =>
            {
                // A background thread does not keep the process alive if the app exits mid-run.
                Thread.CurrentThread.IsBackground = true;

                WriteLine("Running CSIBlockTests " + DateTime.Now);

                CoordinateSystemTests.RunTests(this);

                WriteLine("Ended Tests " + DateTime.Now);
			});
            thread.Start();
		}

		public DeveloperTestingViewModel()
			: base("DeveloperTestingView")
		{
            // Read only so that the controller instance is obtained when the view model is built.
            var unused = ApplicationController.Instance;
		}

		public override void Initialize(object data)
		{
			ConsoleClear();

			RunTests();
		}

		/// <summary>
		/// Bindable field for a screen label
		/// </summary>
		public string Back
		{
			get { return TerraFlexStrings.Back; }
		}

		public string ConsoleOutput
		{
			get { return _consoleOutput; }
			set { Set(() => ConsoleOutput, ref _consoleOutput, value); }
		}

		public void WriteLine(string line)
		{
            Log.Instance.Debug(line);

			Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
				{
					ConsoleOutput = ConsoleOutput + line + "\n";
				});
		}

		public void WriteLine(string format, params Object[] args)
		{
			WriteLine(string.Format(format, args));
		}

		public void ConsoleClear()
		{
			Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
				{
					ConsoleOutput = "";
				});
		}

		private string _consoleOutput;
	}
}
