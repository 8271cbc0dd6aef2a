/*
 * Stand-in for the office suite's parts of the Hnc.* UI framework: the office control engine and
 * framework, the edit extension's site, the framework site interface and the loader of the suite's
 * reserved native DLLs. No native DLL is reserved here.
 */
using Hnc.Controls;
using Hnc.Controls.Manager;

namespace Hnc.Office.Controls
{
    public class OfficeControlEngine : Engine
    {
        // The four switches choose parts of the suite's engine; the stand-in has one engine for
        // every caller, so it reads none of them.
        public OfficeControlEngine(bool option1, bool option2, bool option3, bool option4)
        {
        }
    }

    public class OfficeFramework : Framework, HncOfficeModule.IOfficeFrameworkSiteCli
    {
    }
}

namespace Hnc.Office.Dlg
{
    public class OfficeEditExtSite
    {
        public OfficeEditExtSite(Engine engine)
        {
        }
    }
}

namespace HncOfficeModule
{
    public interface IOfficeFrameworkSiteCli
    {
    }
}

namespace HncBaseModule
{
    public static class DllDependencyLoader
    {
        public static void InitDependencyLoader()
        {
        }

        public static void LoadReservedDll(uint id, int flags)
        {
        }

        public static bool LoadAllReservedDll(int flags)
        {
            return true;
        }

        public static void ExitDependencyLoader()
        {
        }
    }
}
