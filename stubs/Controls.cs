// Stand-in for the shell's control library Torvoza.Controls: toolbar manager, grid, filter and the
// small dialogs the module opens.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Torvoza.Eip;

namespace Torvoza.Controls
{
    public enum ToolbarItems { First, Previous, Next, Last, Modify, Delete, Save, Cancel, Import, Exit }

    public class ToolbarManager
    {
        private static readonly string[] Captions = { "首张", "上张", "下张", "末张", "修改", "删除", "保存", "取消", "导入", "退出" };
        private static readonly string[] StatusTexts = { "浏览", "查询", "编辑" };
        private readonly Bar bar;
        private readonly ImageList imageList;
        private readonly Bar statusBar;
        private readonly Dictionary<ToolbarItems, BarItem> items = new Dictionary<ToolbarItems, BarItem>();
        private ToolbarItems[] alwaysEnabled = new ToolbarItems[0];

        public ToolbarManager(Bar bar, ImageList imageList, Bar statusBar)
        {
            this.bar = bar;
            this.imageList = imageList;
            this.statusBar = statusBar;
        }

        public void InitToolbar(ToolbarItems[] toolbarItems, ToolbarItems[] alwaysEnabledItems)
        {
            alwaysEnabled = alwaysEnabledItems;
            foreach (ToolbarItems item in toolbarItems)
            {
                BarButtonItem button = new BarButtonItem { Caption = Captions[(int)item] };
                bar.Items.Add(button.Place(new ToolStripButton(null, imageList.Images[item.ToString()])));
                items[item] = button;
            }
            if (items.ContainsKey(ToolbarItems.Exit))
                items[ToolbarItems.Exit].ItemClick += (s, e) => bar.FindForm().Close();
        }

        public BarItem GetBarItem(ToolbarItems item)
        {
            BarItem barItem;
            items.TryGetValue(item, out barItem);
            return barItem;
        }

        public void SetBarItemEnable(ToolbarItems item, bool enable)
        {
            BarItem barItem = GetBarItem(item);
            if (barItem != null)
                barItem.Enabled = enable;
        }

        // Display enables all but Save and Cancel; Edit and Find enable only those and the
        // always-enabled items.
        public void SetBarItemStatus(EditStatus status)
        {
            foreach (KeyValuePair<ToolbarItems, BarItem> pair in items)
            {
                bool saveOrCancel = pair.Key == ToolbarItems.Save || pair.Key == ToolbarItems.Cancel;
                pair.Value.Enabled = status == EditStatus.Display ? !saveOrCancel : saveOrCancel || Array.IndexOf(alwaysEnabled, pair.Key) >= 0;
            }
            statusBar.Items.Clear();
            statusBar.Items.Add(StatusTexts[(int)status]);
        }
    }

    public class DevGridControl : GridControl
    {
    }

    public class DevGridView : GridView
    {
        public DevGridView()
        {
            // Down on the last row adds a row while adding is allowed.
            KeyDown += (s, e) =>
            {
                if (AllowAddRow && e.KeyCode == Keys.Down && FocusedRowHandle == RowCount - 1)
                {
                    NewRow();
                    e.Handled = true;
                }
            };
        }

        public bool AllowAddRow { get; set; }
        public bool AllowDeleteRow { get; set; }
        public bool AllowSetEditColumnColor { get; set; }
        public bool DisplayZeros { get; set; }
        public bool ShowDeleteMessage { get; set; }

        public void NewRow()
        {
            DataTable table = (DataTable)GridControl.DataSource;
            table.Rows.Add(table.NewRow());
            FocusedRowHandle = RowCount - 1;
            OnInitNewRow(FocusedRowHandle);
        }
    }

    public class FilterControl : UserControl
    {
        private readonly TextBox fieldBox = new TextBox();
        private readonly TextBox valueBox = new TextBox();

        public FilterControl()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            panel.Controls.AddRange(new Control[] { new Label { Text = "字段", AutoSize = true }, fieldBox, new Label { Text = "值", AutoSize = true }, valueBox });
            Controls.Add(panel);
        }

        public DataSet GetFilter()
        {
            DataSet filter = BusinessCommon.GetFilterDataSet();
            if (fieldBox.Text.Trim() != "" && valueBox.Text.Trim() != "")
                BusinessCommon.AddFilter(fieldBox.Text.Trim(), valueBox.Text.Trim(), 1, filter.Tables[0]);
            return filter;
        }
    }

    public class GridViewerForm : Form
    {
        private readonly DataTable table;

        public GridViewerForm(DataTable table)
        {
            this.table = table;
            Text = "查看";
            Size = new Size(600, 300);
            StartPosition = FormStartPosition.CenterParent;
        }

        public string FieldListStrings { get; set; }
        public string FieldCaptionListStrings { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false };
            string[] fields = FieldListStrings.Split(',');
            string[] captions = FieldCaptionListStrings.Split(',');
            for (int i = 0; i < fields.Length; i++)
                grid.Columns.Add(new DataGridViewTextBoxColumn { Name = fields[i], DataPropertyName = fields[i], HeaderText = captions[i] });
            grid.DataSource = table;
            Controls.Add(grid);
            base.OnLoad(e);
        }
    }

    public class SelectForm : Form
    {
        private readonly Label filterLabel = new Label { Dock = DockStyle.Left, AutoSize = true, TextAlign = ContentAlignment.MiddleLeft };
        private readonly TextBox filterBox = new TextBox { Dock = DockStyle.Fill };
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, MultiSelect = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        private DataView view;

        public SelectForm()
        {
            Button ok = new Button { Text = "确定", Dock = DockStyle.Right };
            Panel top = new Panel { Dock = DockStyle.Top, Height = 26 };
            top.Controls.AddRange(new Control[] { filterBox, filterLabel, ok });
            Controls.Add(grid);
            Controls.Add(top);
            AcceptButton = ok;
            ActiveControl = filterBox;
            Size = new Size(400, 300);
            StartPosition = FormStartPosition.CenterParent;
            ok.Click += (s, e) => ReturnRow();
            grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) ReturnRow(); };
            filterBox.TextChanged += (s, e) => view.RowFilter = string.Format("{0} LIKE '%{1}%'", FilterFieldID, filterBox.Text.Replace("'", "''"));
        }

        public string FormID { get; set; }
        public string FilterFieldID { get; set; }
        public string FilterTagID { get { return filterLabel.Text; } set { filterLabel.Text = value; } }
        public DataTable FilterTable { get; set; }
        public DataRow DataRowReturn { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            view = new DataView(FilterTable);
            grid.DataSource = view;
            foreach (DataGridViewColumn column in grid.Columns)
                column.HeaderText = FilterTable.Columns[column.DataPropertyName].Caption;
            base.OnLoad(e);
        }

        private void ReturnRow()
        {
            if (grid.CurrentRow == null)
                return;
            DataRowReturn = ((DataRowView)grid.CurrentRow.DataBoundItem).Row;
            DialogResult = DialogResult.OK;
        }
    }

    public class SelectExcelSheetForm : Form
    {
        private readonly TextBox sheetBox = new TextBox { Text = "Sheet1" };

        public SelectExcelSheetForm()
        {
            Button ok = new Button { Text = "确定", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            panel.Controls.AddRange(new Control[] { new Label { Text = "工作表", AutoSize = true }, sheetBox, ok, cancel });
            Controls.Add(panel);
            AcceptButton = ok;
            CancelButton = cancel;
            Text = "选择工作表";
            ClientSize = new Size(360, 36);
            StartPosition = FormStartPosition.CenterParent;
        }

        public string SheetName { get { return sheetBox.Text.Trim(); } }
    }

    public class FormWaiting : Form
    {
        private readonly ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Fill };

        public FormWaiting()
        {
            Controls.Add(progressBar);
            Text = "请稍候...";
            ClientSize = new Size(300, 24);
            StartPosition = FormStartPosition.CenterScreen;
        }

        public int ProgressBarLength
        {
            get { return progressBar.Maximum; }
            set { progressBar.Maximum = value; }
        }

        public void SetProgressValue()
        {
            progressBar.Value++;
        }
    }
}
