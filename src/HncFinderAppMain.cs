/*
 * Runs a WPF application inside a single-instance Windows Forms application host. Main starts the
 * host, and its startup callback creates the WPF Application, loads the reserved native libraries,
 * and blocks in the WPF message loop. The WPF Startup event initialises the frame engine, creates
 * the frame, then creates the native app instance. The WPF Exit event shuts the frame engine down
 * before the native instance. A repeated launch only activates the running instance's current
 * frame.
 */
using Microsoft.VisualBasic.ApplicationServices;
using System;

namespace HncFinder
{
    internal sealed class HncFinderAppMain : WindowsFormsApplicationBase
    {
        public HncFinderAppMain()
        {
            // Makes a second launch call OnStartupNextInstance in the first process instead of
            // running again.
            base.IsSingleInstance = true;
        }

        [STAThread]
        public static void Main(string[] args)
        {
            new HncFinderAppMain().Run(args);
        }

        private static bool InitDependencyLoader()
        {
            HncBaseModule.DllDependencyLoader.InitDependencyLoader();
            HncBaseModule.DllDependencyLoader.LoadReservedDll(15U, 0);
            return HncBaseModule.DllDependencyLoader.LoadAllReservedDll(0);
        }

        private static void ExitDependencyLoader()
        {
            HncBaseModule.DllDependencyLoader.ExitDependencyLoader();
        }

        protected override bool OnStartup(StartupEventArgs eventArgs)
        {
            this.application = new System.Windows.Application();
            this.application.Startup += new System.Windows.StartupEventHandler(application_Startup);
            this.application.Exit += new System.Windows.ExitEventHandler(application_Exit);
            // The WPF loop runs only if every reserved DLL loaded, but the loader is exited on
            // both paths.
            if (HncFinderAppMain.InitDependencyLoader())
            {
                // Blocks until the WPF application exits, which raises application_Exit before
                // this returns.
                this.application.Run();
                HncFinderAppMain.ExitDependencyLoader();
                this.application.Startup -= new System.Windows.StartupEventHandler(application_Startup);
                this.application.Exit -= new System.Windows.ExitEventHandler(application_Exit);
            }
            else
            {
                HncFinderAppMain.ExitDependencyLoader();
            }
            // Returning false tells the host not to start its own message loop, because the WPF
            // loop has already run and ended.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            HncFinderApp.FrameManager.CurrentFrame.Activate();
        }

        private void application_Startup(object sender, System.Windows.StartupEventArgs e)
        {
            // Runs in a fixed order: frame engine, then frame, then native instance.
            this.InitFrameEngine();
            HncFinderApp.Instance.CreateFrame();
            this.InitAppEngine();
        }

        private void application_Exit(object sender, System.Windows.ExitEventArgs e)
        {
            HncFinderApp.Instance.FrameEngine.Exit();
            this.ExitAppEngine();
        }

        private void InitFrameEngine()
        {
            // The culture is taken from the parent application's culture name.
            HncFinderApp.Instance.FrameEngine.Init("hoffice", "100", "HncFinder", null, null, HncFinderApp.Instance.ParentAppCultureName, null);
        }

        private bool InitAppEngine()
        {
            return HncFinderApp.Instance.InitNativeInstance();
        }

        private void ExitAppEngine()
        {
            HncFinderApp.Instance.ExitNativeInstance();
        }

        /// <summary>
        /// Created in OnStartup and kept so its event handlers can be detached after Run returns.
        /// </summary>
        private System.Windows.Application application;
    }
}
