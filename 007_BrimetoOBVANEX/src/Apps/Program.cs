/*
 * Entry point of the capture process: it points the shared Log at a log4net logger configured from
 * an XML file beside the executable, opens the named finished event, runs ImageCaptureForm's
 * message loop, and then detaches and shuts down logging before exiting.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Brimeto.MGISSDK.Utilities;
using System.Reflection;
using log4net;


namespace Brimeto.OBVANEX.Apps
{
    static class Program
    {
        [MTAThread]
        static void Main(string[] args)
        {
            // configure logging
            string executingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            log4net.ILog logger = log4net.LogManager.GetLogger("Brimeto.OBVANEX");
            Log.Instance = new Log4netLogger(logger);
            string configPath = Path.Combine(executingDir, "ImageCapture.log4net.config.xml");
            log4net.Config.XmlConfigurator.Configure(new FileInfo(configPath));
            Log.Instance.Info("Image Capture application starting");

            bool createdNew = false;
            NamedEvent finishedEvent = new NamedEvent(true, false, "Brimeto.TerraFlex.ImageCapture.Finished", ref createdNew);
            
            try
            {
                // Start Windows messages for context menus
                Application.DoEvents();

                //----------------------------------
                //Run the Form
                //----------------------------------
                Application.Run(new ImageCaptureForm());
            }
            catch (Exception)
            {
                // If the form's message loop throws, the named event is signalled here so that a
                // process waiting on that shared name is released.
                finishedEvent.Set();
            }

            Log.Instance.Info("Image Capture application closing");

            // The shared logger reference is dropped before log4net's repositories are shut down.
            Log.Instance = null;
            log4net.LogManager.Shutdown();
            Application.Exit();
        }
    }
}
