using System.Windows;
using Hnc.Controls;
using Hnc.Office.Controls;
using Hnc.Office.Dlg;
using Hnc.Controls.Manager;
using Hnc.Frame;

namespace HncFinder
{
    #region HncFinderControlEngine
    class HncFinderControlEngine : OfficeControlEngine
    {
        public HncFinderControlEngine()
            : base(true, true, true, true)
        {
            this.Framework = new OfficeFramework();

            this.RecentManager = new HncFinderRecentManager();
        }
    }
    #endregion

    #region HncFinderFrameEngine
    class HncFinderFrameEngine : FrameEngine
    {
        public HncFinderFrameEngine()
            : base(true)
        {
            this.ControlEngine = new HncFinderControlEngine();
        }
    }
    #endregion
}
