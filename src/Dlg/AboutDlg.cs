using Hnc.Controls;
using Hnc.Controls.Views;
using Hnc.Controls.Widgets;

using System.Text;

namespace HncFinder.Dlg
{
    internal sealed class AboutDlg : Dialog 
    {
        RichEdit folderInfoEdit;
        Label copyrightLabel;

        public AboutDlg(Engine engine)
            : base(engine, "hncfinder_about_dlg.xml")
        {

        }

        protected override void OnOK()
        {
            base.OnOK();
        }

        protected override void OnInitDialog()
        {
            base.OnInitDialog();

            // IDC_FolderInfoEdit
            folderInfoEdit = this.Find("IDC_FolderInfoEdit", true) as RichEdit;
            if (folderInfoEdit == null)
                return;

            // IDC_CopyrightLabel
            copyrightLabel = this.Find("IDC_CopyrightLabel", true) as Label;
            if (copyrightLabel == null)
                return;

            StringBuilder message = new StringBuilder();
            message.Append(string.Format(Engine.StringManager.GetFormatString("IDS_HncFinderCommonFolder", ContainerType.All), HncFinderApp.Instance.FinderManagerProxy.GetCommonFolder()));
            message.Append(string.Format(Engine.StringManager.GetFormatString("IDS_HncFinderCommonDataFolder", ContainerType.All), HncFinderApp.Instance.FinderManagerProxy.GetCommonDataFolder()));
            message.Append(string.Format(Engine.StringManager.GetFormatString("IDS_HncFinderAppFolder", ContainerType.All), HncFinderApp.Instance.FinderManagerProxy.GetCommonFolder()));
            message.Append(string.Format(Engine.StringManager.GetFormatString("IDS_HncFinderTempFolder", ContainerType.All), HncFinderApp.Instance.FinderManagerProxy.GetTempFolder()));
            message.Append(string.Format(Engine.StringManager.GetFormatString("IDS_HncFinderUserDataFolder", ContainerType.All), HncFinderApp.Instance.FinderManagerProxy.GetUserDataFolder()));
            message.Append(string.Format(Engine.StringManager.GetFormatString("IDS_HncFinderSharedDataFolder", ContainerType.All), HncFinderApp.Instance.FinderManagerProxy.GetSharedDataFolder()));
            message.Append(string.Format(Engine.StringManager.GetFormatString("IDS_HncFinderWordFolder", ContainerType.All), HncFinderApp.Instance.FinderManagerProxy.GetWorkFolder()));
            folderInfoEdit.IsEditable = false;
            folderInfoEdit.Text = message.ToString();

            copyrightLabel.Caption = string.Format(Engine.StringManager.GetFormatString("IDS_HncFinderCopyright", ContainerType.All), HncFinderApp.Instance.FinderManagerProxy.GetHncFinderVersion());
        }
    }
}
