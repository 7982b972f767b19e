// Stand-in for the ERP shell: signs a user in and opens the module's form.
using System;
using System.Windows.Forms;
using Torvoza.Common;
using Torvoza.Kingshop.ExpressCompanySetting;

namespace Torvoza.Host
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            GlobalObject.UserID = Environment.UserName;
            Application.EnableVisualStyles();
            // Like the shell, shows a module's unhandled error instead of closing.
            Application.ThreadException += (s, e) => MessageBox.Show(e.Exception.Message, "错误");
            Application.Run(new frmExpressCompanySetting());
        }
    }
}
