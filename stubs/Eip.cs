// Stand-in for the shell's framework Torvoza.Eip: the base form of bill modules and the helpers it
// offers. Sign-in rights and saved per-user layouts are not rebuilt: all rights are granted and no
// layout is saved.
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Kingshop.Agent;

namespace Torvoza.Eip
{
    public enum EditStatus { Display, Find, Edit }

    public class FormBill : Form
    {
        protected Bar barNavigation;
        protected Bar barStatus;
        protected ImageList imageList1 = new ImageList();
        protected PopupMenu popupMenuContext;

        public FormBill()
        {
            BarManager manager = new BarManager();
            barNavigation = new Bar { Manager = manager, Dock = DockStyle.Top };
            barStatus = new Bar { Manager = manager, Dock = DockStyle.Bottom, GripStyle = ToolStripGripStyle.Hidden };
            popupMenuContext = new PopupMenu(manager);
            Controls.Add(barNavigation);
            Controls.Add(barStatus);
            CurrentEditStatus = EditStatus.Display;
        }

        public EditStatus CurrentEditStatus { get; set; }
    }

    public static class LanguageManager
    {
        public static string GetLanguage(string section, string key, string defaultText)
        {
            return defaultText;
        }

        public static void GridViewSetCaption(GridView view, string section, Dictionary<string, string> captions, bool isReset)
        {
            foreach (KeyValuePair<string, string> pair in captions)
            {
                GridColumn column = view.Columns[pair.Key];
                if (column != null)
                    column.Caption = pair.Value;
            }
        }
    }

    public static class BusinessCommon
    {
        public static DataSet GetFilterDataSet()
        {
            DataSet filter = new DataSet();
            DataTable table = filter.Tables.Add("Filter");
            table.Columns.Add("FieldName");
            table.Columns.Add("Value");
            table.Columns.Add("Operator", typeof(int));
            return filter;
        }

        public static void AddFilter(string fieldName, string value, int op, DataTable filter)
        {
            filter.Rows.Add(fieldName, value, op);
        }

        public static void ShowMessage(string message, string caption)
        {
            XtraMessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void RecordOperateLogData(short logType, string fileName, string moduleName, string operate, string billNo, string remark)
        {
            DataStore.Log(GlobalObject.UserID, fileName, moduleName, operate);
        }
    }

    public static class AccessRightManager
    {
        public static void SetAccessRight(ToolbarManager manager, string rightID)
        {
        }
    }

    public static class PropertisManager
    {
        public static void GetGridViewPropertis(string formName, string userID, GridView view, string viewName)
        {
        }
    }
}
