/*
 * Tests the express-company setting form by driving its toolbar, grid and dialogs inside a live
 * WinForms message loop, then checking both the grid and the data reloaded from disk. Each test
 * gets a new temporary folder and points the KINGSHOP_DATA variable at a file inside it before the
 * form is built. A timer polls for modal dialogs and answers them: message boxes by recording
 * their text and returning Yes, other dialogs by the next queued action or else their accept
 * button. Helpers call protected handlers by reflection, so each edit raises the events a user's
 * click or key would.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid;
using ICSharpCode.SharpZipLib.Zip;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Kingshop.Agent;
using Torvoza.Kingshop.ExpressCompanySetting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torvoza.Kingshop.ExpressCompanySetting.Tests
{
    // Opens the form as the shell does, on a fresh data file, and answers its modal dialogs.
    public class FormTests : IDisposable
    {
        /// <summary>
        /// Reaches private fields and protected methods, which public reflection lookups would not
        /// return.
        /// </summary>
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly frmExpressCompanySetting form;
        private readonly GridView view;
        /// <summary>
        /// A WinForms timer still ticks while ShowDialog runs its own message loop, so it can
        /// answer a dialog that is blocking the test's own call.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 50 };
        /// <summary>
        /// Scripted answers for dialogs that are not message boxes, used in the order they open;
        /// each must be queued before the action that opens its dialog.
        /// </summary>
        private readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        /// <summary>
        /// Texts of message boxes in the order they were shown; several tests compare this whole
        /// list.
        /// </summary>
        private readonly List<string> messages = new List<string>();
        /// <summary>
        /// Marks dialogs already handled, so later ticks during a dialog's closing do not answer it
        /// twice or use up another queued answer.
        /// </summary>
        private readonly HashSet<Form> answered = new HashSet<Form>();

        public FormTests()
        {
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("KINGSHOP_DATA", Path.Combine(folder, "data.xml"));
            GlobalObject.UserID = "tester";
            timer.Tick += (s, e) => AnswerDialog();
            // The timer starts before the form is built so any dialog raised while it loads is
            // answered too.
            timer.Start();
            form = new frmExpressCompanySetting();
            form.Show();
            // Runs pending messages so the form finishes loading before its controls are searched.
            Application.DoEvents();
            view = Find<DevGridControl>(form).MainView;
        }

        public void Dispose()
        {
            // The timer is stopped first so no tick can run against a disposed form.
            timer.Dispose();
            form.Dispose();
            Directory.Delete(folder, true);
        }

        private void AnswerDialog()
        {
            // Takes the most recently opened modal dialog that is still unanswered, so a dialog
            // opened from another dialog is answered first.
            Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
            if (dialog == null)
                return;
            answered.Add(dialog);
            // Only the message box type has this private field; its presence is what marks a
            // dialog as a message box.
            FieldInfo text = dialog.GetType().GetField("msgbox_text", Hidden);
            if (text != null)
            {
                messages.Add((string)text.GetValue(dialog));
                // Setting DialogResult on a modal form closes it, as pressing Yes would.
                dialog.DialogResult = DialogResult.Yes;
            }
            else if (answers.Count > 0)
                answers.Dequeue()(dialog);
            else
                ((Button)dialog.AcceptButton).PerformClick();
        }

        // Types a path into the file dialog (Mono's) and presses Save or Open.
        private void ChooseFile(string path)
        {
            answers.Enqueue(dialog =>
            {
                // The exact-type check skips ComboBox subclasses, and the "(*." check skips the
                // file-type filter list, which leaves the file-name box.
                All<ComboBox>(dialog).First(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("(*.")).Text = path;
                All<Button>(dialog).First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            });
        }

        /// <summary>
        /// Walks the tree depth first, yielding each matching child before its descendants; the
        /// root itself is never yielded. Lazy, so First stops the walk early.
        /// </summary>
        private static IEnumerable<T> All<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T)
                    yield return (T)child;
                foreach (T inner in All<T>(child))
                    yield return inner;
            }
        }

        private static T Find<T>(Control root) where T : Control
        {
            // First throws when nothing matches, so a missing control fails the test at once.
            return All<T>(root).First();
        }

        private ToolStripItem Item(string caption)
        {
            // Matches by prefix, so "修改" finds "修改(&E)"; "导入" finds the toolbar's split button,
            // because the top-level items are searched.
            return Find<Bar>(form).Items.Cast<ToolStripItem>().First(i => i.Text.StartsWith(caption));
        }

        private void Click(string caption)
        {
            ToolStripItem item = Item(caption);
            // A split button's own click is triggered by PerformButtonClick rather than by its
            // drop-down arrow.
            if (item is ToolStripSplitButton)
                ((ToolStripSplitButton)item).PerformButtonClick();
            else
                item.PerformClick();
        }

        private void ClickMenu(string caption)
        {
            ((ToolStripSplitButton)Item("导入")).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == caption).PerformClick();
        }

        private void Query(string field, string value)
        {
            // The first text box found in the filter control takes the field name and the second
            // takes the value; an empty field and value query all rows.
            TextBox[] boxes = All<TextBox>(Find<FilterControl>(form)).ToArray();
            boxes[0].Text = field;
            boxes[1].Text = value;
            QueryButton().PerformClick();
        }

        private Button QueryButton()
        {
            return All<Button>(form).First(b => b.Text == "查询(&Q)");
        }

        private string[] Rows()
        {
            // Builds one "ID/name/province/city/region" string per row, for example
            // "SF/顺丰速运/广东省/广州市/天河区"; a null cell joins as empty.
            return Enumerable.Range(0, view.RowCount).Select(i => string.Join("/", new[] { "LogisticsID", "LogisticsName", "Province", "City", "Region" }.Select(f => view.GetRowCellValue(i, f)))).ToArray();
        }

        private static DataTable Stored()
        {
            // Reloads the settings table from the data file, showing what was really saved rather
            // than what the grid holds.
            return DataStore.Load().Tables[DataStore.Settings];
        }

        // Picks a value from the cell's drop-down list as a user does: click the cell, choose the item.
        private void Pick(int row, string field, string value)
        {
            DataGridView grid = view.GridControl;
            grid.CurrentCell = grid.Rows[row].Cells[view.Columns[field].Index];
            // OnCellClick is protected, so it is invoked by reflection; this raises CellClick,
            // which shows the cell's drop-down editor.
            typeof(DataGridView).GetMethod("OnCellClick", Hidden).Invoke(grid, new object[] { new DataGridViewCellEventArgs(grid.CurrentCell.ColumnIndex, row) });
            // The visible combo box inside the grid is taken to be the editor just shown for the
            // clicked cell.
            ComboBox editor = All<ComboBox>(grid).First(c => c.Visible);
            editor.SelectedItem = value;
            // Setting SelectedItem in code does not raise SelectionChangeCommitted, which WinForms
            // raises only for user choices, so it is raised here directly to run the form's
            // handler.
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", Hidden).Invoke(editor, new object[] { EventArgs.Empty });
        }

        private void PressKey(int row, Keys key)
        {
            DataGridView grid = view.GridControl;
            // A negative row keeps the current cell, which lets a key be sent to a grid with no
            // rows.
            if (row >= 0)
                grid.CurrentCell = grid.Rows[row].Cells[view.Columns["LogisticsID"].Index];
            object[] args = { Message.Create(grid.Handle, 0x100, (IntPtr)key, IntPtr.Zero), key };
            // The key goes through the grid's ProcessCmdKey override, where the grid handles Enter
            // and Down, without needing the window to have focus.
            typeof(Control).GetMethod("ProcessCmdKey", Hidden).Invoke(grid, args);
        }

        // Enter in the company cell, then the selection dialog narrowed to the company and confirmed.
        private void PickCompany(int row, string logisticsID)
        {
            answers.Enqueue(dialog =>
            {
                Find<TextBox>(dialog).Text = logisticsID;
                // Typing the ID must narrow the dialog's list to exactly one company before it is
                // accepted.
                Assert.Equal(1, Find<DataGridView>(dialog).Rows.Count);
                ((Button)dialog.AcceptButton).PerformClick();
            });
            PressKey(row, Keys.Enter);
        }

        private void FillRow(int row, string logisticsID, string province, string city, string region)
        {
            // Choosing the province clears the city and choosing the city clears the region, so
            // the order must be province, city, region.
            PickCompany(row, logisticsID);
            Pick(row, "Province", province);
            Pick(row, "City", city);
            Pick(row, "Region", region);
        }

        [Fact]
        public void OpensWithToolbarAndEmptyGrid()
        {
            // The top-level toolbar captions, in order.
            Assert.Equal(new[] { "首张", "上张", "下张", "末张", "修改(&E)", "删除", "保存", "取消", "导入", "退出" }, Find<Bar>(form).Items.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.False(Item("保存").Enabled || Item("取消").Enabled);
            Assert.Equal(new[] { "导入", "下载模板" }, ((ToolStripSplitButton)Item("导入")).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
            // The grid stays empty until a query runs.
            Assert.Equal(0, view.RowCount);
            Assert.Equal(new[] { "公司编号", "公司名称", "省份", "城市", "区或县" }, view.Columns.Where(c => c.Visible).Select(c => c.Caption));
            Assert.False(view.Columns["AutoID"].Visible);
            // The form loads three provinces and three companies from the new data file.
            Assert.Equal(3, ((DataTable)typeof(frmExpressCompanySetting).GetField("dtProvince", Hidden).GetValue(form)).Rows.Count);
            Assert.Equal(3, ((DataTable)typeof(frmExpressCompanySetting).GetField("dtCompany", Hidden).GetValue(form)).Rows.Count);
            // Enter in the empty grid has no row to pick a company for.
            PressKey(-1, Keys.Enter);
            Click("退出");
            // The exit button either closes the form or hides it; both states are accepted.
            Assert.True(form.IsDisposed || !form.Visible);
        }

        [Fact]
        public void QueryShowsMatchingSettingsWithCompanyNames()
        {
            Query("", "");
            // The three stored settings, each with its company name looked up by ID.
            Assert.Equal(new[] { "SF/顺丰速运/广东省/广州市/天河区", "YTO/圆通速递/广东省/深圳市/全部", "ZTO/中通快递/浙江省/杭州市/西湖区" }, Rows());
            Query("Province", "广东省");
            Assert.Equal(new[] { "SF/顺丰速运/广东省/广州市/天河区", "YTO/圆通速递/广东省/深圳市/全部" }, Rows());
        }

        [Fact]
        public void EditAndSaveTwoNewRows()
        {
            // Starting an edit enables only Save and Cancel; query, delete, import and each
            // drop-down item are switched off.
            Click("修改");
            Assert.True(Item("保存").Enabled && Item("取消").Enabled);
            Assert.False(Item("修改").Enabled || Item("删除").Enabled || Item("导入").Enabled || QueryButton().Enabled);
            Assert.DoesNotContain(((ToolStripSplitButton)Item("导入")).DropDownItems.Cast<ToolStripItem>(), i => i.Enabled);
            FillRow(0, "YTO", "四川省", "成都市", "锦江区");
            // Down on the last row adds a new row below it.
            PressKey(0, Keys.Down);
            FillRow(1, "SF", "浙江省", "宁波市", "全部");
            // Changing the province clears the city; changing the city then clears the region.
            Pick(1, "Province", "四川省");
            Assert.Equal("", view.GetRowCellValue(1, "City"));
            Pick(1, "City", "绵阳市");
            Assert.Equal("", view.GetRowCellValue(1, "Region"));
            Pick(1, "Region", "涪城区");
            Click("保存");
            Assert.Equal(new[] { "保存成功！" }, messages);
            Assert.Equal(new[] { "YTO/圆通速递/四川省/成都市/锦江区", "SF/顺丰速运/四川省/绵阳市/涪城区" }, Rows());
            // The new rows take the AutoIDs after the three stored rows.
            Assert.Equal(new object[] { 4, 5 }, new[] { view.GetRowCellValue(0, "AutoID"), view.GetRowCellValue(1, "AutoID") });
            Assert.Equal(5, Stored().Rows.Count);
            // Saving also writes an entry whose first row records the operation.
            Assert.Equal("保存", DataStore.Load().Tables["OperateLog"].Rows[0]["Operate"]);
            Assert.True(Item("修改").Enabled && !Item("保存").Enabled);
        }

        [Fact]
        public void IncompleteRowStopsTheSave()
        {
            Click("修改");
            Pick(0, "Province", "四川省");
            Click("保存");
            Assert.Equal(new[] { "存在不完整记录，请检查！" }, messages);
            // Nothing is written and the form stays in edit mode, so Save is still enabled.
            Assert.Equal(3, Stored().Rows.Count);
            Assert.True(Item("保存").Enabled);
        }

        [Fact]
        public void DuplicatesInDatabaseAndGridAreRefused()
        {
            Click("修改");
            Pick(0, "Province", "广东省");
            Pick(0, "City", "广州市");
            Pick(0, "Region", "天河区");
            // SF with 广东省/广州市/天河区 duplicates a stored setting, so the choice is refused and the ID
            // cell is cleared.
            PickCompany(0, "SF");
            Assert.Equal("", view.GetRowCellValue(0, "LogisticsID").ToString());
            // The focused row is made equal to a later row.
            PickCompany(0, "YTO");
            Pick(0, "Region", "越秀区");
            PressKey(0, Keys.Down);
            FillRow(1, "YTO", "广东省", "广州市", "天河区");
            // Changing row 0 back to 天河区 duplicates row 1, so this choice is also refused and its
            // region is cleared.
            Pick(0, "Region", "天河区");
            Assert.Equal(new[] { "快递公司，省份，城市,区或县不允许重复！", "快递公司，省份，城市,区或县不允许重复！" }, messages);
            Assert.Equal("", view.GetRowCellValue(0, "Region"));
        }

        [Fact]
        public void CancelRestoresQueriedRows()
        {
            Query("", "");
            Click("修改");
            Pick(0, "Province", "四川省");
            PressKey(2, Keys.Down);
            Click("取消");
            // The confirmation is answered Yes, which drops both the edit and the added row.
            Assert.Equal(new[] { "数据未保存，是否撤消？" }, messages);
            Assert.Equal(3, view.RowCount);
            Assert.Equal("广东省/广州市", view.GetRowCellValue(0, "Province") + "/" + view.GetRowCellValue(0, "City"));
            Assert.True(Item("修改").Enabled);
        }

        [Fact]
        public void DeleteRemovesSelectedRows()
        {
            // Nothing is selected in the empty grid, so deleting only shows a prompt.
            Click("删除");
            Assert.Equal(new[] { "请选中需要删除的记录！" }, messages);
            Query("", "");
            view.GridControl.Rows[0].Selected = true;
            view.GridControl.Rows[2].Selected = true;
            // Both SF and ZTO are deleted; any confirmation box is answered Yes.
            Click("删除");
            Query("", "");
            Assert.Equal(new[] { "YTO/圆通速递/广东省/深圳市/全部" }, Rows());
            // Only the last message is checked, so messages shown before it are not pinned down.
            Assert.Equal("删除成功！", messages.Last());
        }

        [Fact]
        public void TemplateHasHeaderRow()
        {
            foreach (string name in new[] { "t.xls", "t.xlsx" })
            {
                ChooseFile(Path.Combine(folder, name));
                // Opening the file afterwards needs a desktop file opener.
                Record.Exception(() => ClickMenu("下载模板"));
                // WorkbookFactory reads both the older .xls format and the .xlsx format.
                IRow header = WorkbookFactory.Create(Path.Combine(folder, name)).GetSheet("Sheet1").GetRow(0);
                Assert.Equal(new[] { "公司编号", "省份", "城市", "区或县" }, header.Cells.Select(c => c.StringCellValue));
            }
            ChooseFile(Path.Combine(folder, "t.txt"));
            ClickMenu("下载模板");
            Assert.Equal(new[] { "不支持该类型文件" }, messages);
            // An unsupported extension is refused before any file is written.
            Assert.False(File.Exists(Path.Combine(folder, "t.txt")));
        }

        // Writes the workbook with stored (uncompressed) entries, as some programs do.
        private string Workbook(params string[][] rows)
        {
            string path = Path.Combine(folder, "import.xlsx");
            IWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Sheet1");
            // The header row goes first, so data starts at sheet row 1; every row must hold at
            // least four values.
            string[][] all = new[] { new[] { "公司编号", "省份", "城市", "区或县" } }.Concat(rows).ToArray();
            for (int i = 0; i < all.Length; i++)
            {
                IRow row = sheet.CreateRow(i);
                for (int j = 0; j < 4; j++)
                    row.CreateCell(j).SetCellValue(all[i][j]);
            }
            MemoryStream written = new MemoryStream();
            workbook.Write(written);
            using (ZipInputStream input = new ZipInputStream(new MemoryStream(written.ToArray())))
            using (ZipOutputStream output = new ZipOutputStream(File.Create(path)))
            {
                // Level 0 stores entries without compression; each new ZipEntry takes only the
                // name, so size and method are set again as the data is written.
                output.SetLevel(0);
                for (ZipEntry entry = input.GetNextEntry(); entry != null; entry = input.GetNextEntry())
                {
                    output.PutNextEntry(new ZipEntry(entry.Name));
                    input.CopyTo(output);
                }
            }
            return path;
        }

        [Fact]
        public void ImportStoresValidRows()
        {
            // City and region "全部" are accepted as values.
            string path = Workbook(new[] { "ZTO", "四川省", "成都市", "武侯区" }, new[] { "SF", "浙江省", "全部", "全部" });
            ChooseFile(path);
            Query("LogisticsID", "ZTO");
            ClickMenu("导入");
            Assert.Equal(new[] { "导入成功！" }, messages);
            // The grid is refreshed under the active ZTO query, so the imported SF row is saved
            // but not shown.
            Assert.Equal(new[] { "ZTO/中通快递/浙江省/杭州市/西湖区", "ZTO/中通快递/四川省/成都市/武侯区" }, Rows());
            Assert.Equal(5, Stored().Rows.Count);
            // The chosen file is still a whole workbook afterwards.
            Assert.Equal(2, new XSSFWorkbook(path).GetSheet("Sheet1").LastRowNum);
        }

        [Fact]
        public void ImportWithFailedRowsListsThemAndStoresNothing()
        {
            // The five rows give an unknown company, a city outside its province, a combination
            // already stored, and the same new combination twice.
            ChooseFile(Workbook(new[] { "EMS", "四川省", "成都市", "武侯区" }, new[] { "SF", "四川省", "杭州市", "西湖区" }, new[] { "SF", "广东省", "广州市", "天河区" }, new[] { "ZTO", "四川省", "成都市", "武侯区" }, new[] { "ZTO", "四川省", "成都市", "武侯区" }));
            string[] failed = null;
            // Queued after the file dialog's answer: the next non-message dialog is accepted, and
            // the one after it is read and closed.
            answers.Enqueue(dialog => ((Button)dialog.AcceptButton).PerformClick());
            answers.Enqueue(dialog =>
            {
                // Each failure row reads as the four input values followed by its reason.
                failed = Find<DataGridView>(dialog).Rows.Cast<DataGridViewRow>().Select(r => string.Join("/", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToArray();
                dialog.Close();
            });
            ClickMenu("导入");
            // The first of the two ZTO rows passes and the second is refused as a repeat.
            Assert.Equal(new[] { "EMS/四川省/成都市/武侯区/公司编号不存在", "SF/四川省/杭州市/西湖区/四川省不存在杭州市", "SF/广东省/广州市/天河区/该组合已存在", "ZTO/四川省/成都市/武侯区/该组合已存在" }, failed);
            // One failed row stops the whole import, so the three stored rows are unchanged.
            Assert.Equal(3, Stored().Rows.Count);
        }
    }
}
