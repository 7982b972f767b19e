/*
 * Lets the user maintain express-company assignments, each row keyed by company ID, province, city
 * and region, in a grid bound to the first table of dsMain. The Load handler builds the toolbar
 * and its import drop-down, binds an empty copy of the table schema, and wires the cascading
 * province, city and region lists, which InitCityAndRegionControl refills from KS2_Area as focus
 * or a parent choice changes. Edits are checked for duplicates against the grid (IsExist) and the
 * database (IsExistOfDataBase). Save strips blank rows, rejects incomplete ones and copies server
 * AutoIDs back. Import validates an Excel sheet row by row and sends only clean data, and
 * SetControlStatus switches the grid and toolbar between Display, Find and Edit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Eip;

using Torvoza.Kingshop.Agent;

using Torvoza.Core;

namespace Torvoza.Kingshop.ExpressCompanySetting
{

    /// <summary>
    /// 编辑快递公司设置
    /// </summary>
    public partial class frmExpressCompanySetting : FormBill
    {
        /// <summary>
        /// ModuleName doubles as the form caption, set in InitializeComponent, and as the module
        /// name in every operate-log entry; FileName is written into those same log entries.
        /// </summary>
        private const string ModuleName = "异常地区快递公司设置";
        private const string FileName = "Torvoza.Kingshop.ExpressCompanySetting.dll";
        #region 主控件，界面数据集等
        /// <summary>
        /// These editors are shared by every row: devGridControl1_DataSourceChanged attaches them
        /// to the Province, City and Region columns, and InitCityAndRegionControl refills the city
        /// and region item lists for whichever row has focus.
        /// </summary>
        private RepositoryItemComboBox cboProvince = new RepositoryItemComboBox();
        private RepositoryItemComboBox cboCity = new RepositoryItemComboBox();
        private RepositoryItemComboBox cboRegion = new RepositoryItemComboBox();

        /// <summary>
        /// dtProvince holds the province names loaded in Load and feeds both cboProvince and the
        /// province check in GetImportData.
        /// </summary>
        private DataTable dtProvince;
        /// <summary>
        /// Company IDs and names from KS2_Logistics, used by the import company check and by the
        /// Enter-key picker in gridView1_KeyDown.
        /// </summary>
        private DataTable dtCompany = null;
        /// <summary>
        /// Replaced wholesale by each btnFind_Click, so any reference to the old DataSet stops
        /// matching the grid after a query.
        /// </summary>
        private DataSet dsMain;
        #endregion

        #region 工具栏定义
        /// <summary>
        /// Created in the Load handler; SetControlStatus dereferences it, so SetControlStatus must
        /// not be called before Load has run.
        /// </summary>
        private ToolbarManager _BarManager = null;
        #endregion

        public frmExpressCompanySetting()
        {
            InitializeComponent();

            // Every committed cell edit runs gridView1_CellValueChanged, which triggers the
            // duplicate check for the location columns.
            gridView1.CellValueChanged += gridView1_CellValueChanged;
        }

        /// <summary>
        /// The toolbar is built before SetControlStatus runs, because SetControlStatus dereferences
        /// _BarManager and the import drop-down created here.
        /// </summary>
        private void frmExpressCompanySetting_Load(object sender, EventArgs e)
        {
            //工具栏
            _BarManager = new ToolbarManager(barNavigation, imageList1, barStatus);
            _BarManager.InitToolbar(new ToolbarItems[] { ToolbarItems.First, ToolbarItems.Previous, ToolbarItems.Next, ToolbarItems.Last,
                                    ToolbarItems.Modify, ToolbarItems.Delete, ToolbarItems.Save,
                                    ToolbarItems.Cancel, ToolbarItems.Import, ToolbarItems.Exit },
                                    new ToolbarItems[] { ToolbarItems.Exit });

            //设置工具栏按钮事件
            _BarManager.GetBarItem(ToolbarItems.Modify).Caption = LanguageManager.GetLanguage("", "Eidt", "修改(&E)");
            _BarManager.GetBarItem(ToolbarItems.Modify).ItemClick += ToolbarModify_Click;
            _BarManager.GetBarItem(ToolbarItems.Save).ItemClick += ToolbarSave_Click;
            _BarManager.GetBarItem(ToolbarItems.Delete).ItemClick += ToolbarDelete_Click;
            _BarManager.GetBarItem(ToolbarItems.Cancel).ItemClick += ToolbarCancel_Click;
            _BarManager.GetBarItem(ToolbarItems.Import).ItemClick += ToolbarImport_Click;
            // Any menu links already attached to the Import button are cleared, and a new menu is
            // built below with exactly two items in a fixed order, import at index 0 and template
            // download at index 1, which SetControlStatus enables or disables by index.
            PopupMenu pMenu = (PopupMenu)((BarButtonItem)_BarManager.GetBarItem(ToolbarItems.Import)).DropDownControl;
            if (pMenu != null)
                pMenu.ItemLinks.Clear();
            BarButtonItem barButtonItem = (BarButtonItem)_BarManager.GetBarItem(ToolbarItems.Import);
            barButtonItem.ButtonStyle = BarButtonStyle.DropDown;
            pMenu = new PopupMenu(barNavigation.Manager);
            barButtonItem.DropDownControl = pMenu;

            // The Import button and its first menu item both run ToolbarImport_Click, so clicking
            // the button directly imports just as the menu entry does.
            BarButtonItem bi = new BarButtonItem();
            bi.Caption = "导入";
            bi.ItemClick += ToolbarImport_Click;
            pMenu.AddItem(bi);
            bi = new BarButtonItem();
            bi.Caption = "下载模板";
            bi.ItemClick += ToolbarExport_Click;
            pMenu.AddItem(bi);


            //界面控制
            SetControlStatus(CurrentEditStatus);
            //数据初始化

            DataSet _dataset = BusinessCommon.GetFilterDataSet();
            // This query runs only to obtain the table structure: the rows it returns are cleared
            // on the next line, so the grid starts empty but already has every column the later
            // code refers to.
            BusinessCommon.AddFilter("LogisticsID", "#NULLNULL#", 1, _dataset.Tables[0]);
            dsMain = KS2_ExpressCompanySetting.Find(_dataset).Result;
            dsMain.Clear();
            // Assigning DataSource raises devGridControl1_DataSourceChanged, which attaches the
            // combo editors and captions; the columns must exist at this point for that handler to
            // find them.
            devGridControl1.DataSource = dsMain.Tables[0];


            dtProvince = KS2_Area.SelectByType(3).Tables[0];
            cboProvince.Items.Clear();
            foreach (DataRow dr in dtProvince.Rows)
            {
                cboProvince.Items.Add(dr["Name"].ToString());
            }

            // Moving focus to another row rebuilds the city and region lists from that row's own
            // province and city, so the drop-downs always match the focused row.
            gridView1.FocusedRowChanged += (obj, eventArgs) => {
                InitCityAndRegionControl();
            };

            // Choosing a province rebuilds the lists and then blanks City, so a city belonging to
            // the previous province cannot stay on the row.
            cboProvince.SelectedIndexChanged += (obj, eventArgs) =>
            {
                InitCityAndRegionControl();

                //根据省份选择调整市
                gridView1.SetFocusedRowCellValue("City", "");
            };
            // Choosing a city likewise rebuilds the lists and blanks Region.
            cboCity.SelectedIndexChanged += (obj, eventArgs) =>
            {
                InitCityAndRegionControl();
                gridView1.SetFocusedRowCellValue("Region", "");
            };

            // Multi-select lets ToolbarDelete_Click remove several rows at once through
            // GetSelectedRows.
            gridView1.OptionsSelection.MultiSelect = true;

            // Because dtCompany is loaded here, the reload branch in gridView1_KeyDown runs only
            // if this call produced null.
            dtCompany = Fgs.Agent.Generic.SelectTableDataByID("KS2_Logistics", "LogisticsName,LogisticsID", "", "");

            // Access rights are applied after all toolbar items are configured, so rights can take
            // effect on the final state of those items.
            AccessRightManager.SetAccessRight(_BarManager, "KS_ExpressCompanySetting");
        }
        /// <summary>
        /// Rebuilds the city and region lists from the focused row: cities are the children of its
        /// Province value and regions the children of its City value, each read through
        /// KS2_Area.SelectByName.
        /// </summary>
        private void InitCityAndRegionControl()
        {
            //提交编辑，避免报 “该值不存在”之类的错误
            gridView1.PostEditor();

            // An empty Province value is passed as an empty name, and whatever the lookup returns
            // for it becomes the city list.
            DataSet ds = KS2_Area.SelectByName(ConvertService.ConvertToString(gridView1.GetFocusedRowCellValue("Province")));

            cboCity.Items.Clear();
            foreach (DataRow dr in ds.Tables[0].Rows)
                cboCity.Items.Add(dr["Name"].ToString());
            ds = KS2_Area.SelectByName(ConvertService.ConvertToString(gridView1.GetFocusedRowCellValue("City")));

            cboRegion.Items.Clear();
            foreach (DataRow dr in ds.Tables[0].Rows)
                cboRegion.Items.Add(dr["Name"].ToString());

            // The extra region entry is added only when the city has regions; for example a city
            // with five regions gets six items, while one with none gets an empty list.
            if (cboRegion.Items.Count > 0)
            {
                cboRegion.Items.Add("全部");
            }
        }

        #region 工具栏事件方法
        /// <summary>
        /// Entering edit mode on an empty grid creates a row at once (NewRow raises InitNewRow,
        /// which sets AutoID to 0); otherwise focus moves to the first row.
        /// </summary>
        private void ToolbarModify_Click(object sender, ItemClickEventArgs e)
        {
            CurrentEditStatus = EditStatus.Edit;
            SetControlStatus(CurrentEditStatus);

            if (gridView1.RowCount <= 0)
                gridView1.NewRow();
            else
                gridView1.FocusedRowHandle = 0;
        }

        /// <summary>
        /// Returns false and shows one message if any remaining row is incomplete; rows with all
        /// four fields empty are dropped instead of rejected.
        /// </summary>
        private bool SaveBeforeCheck()
        {
            //移除空白记录
            DataRow[] drs = dsMain.Tables[0].Select("(LogisticsID IS NULL OR LogisticsID='') AND (Province IS NULL OR Province='') AND (City IS NULL OR City='') AND (Region IS NULL OR Region='')");
            foreach (DataRow drDel in drs)
            {
                dsMain.Tables[0].Rows.Remove(drDel);
            }

            int index = -1;
            foreach (DataRow dr in dsMain.Tables[0].Rows)
            {
                // Deleted rows are skipped because reading the current values of a deleted DataRow
                // throws.
                if (dr.RowState == DataRowState.Deleted)
                    continue;
                string logisticsID = ConvertService.ConvertToString(dr["LogisticsID"]);
                string province = ConvertService.ConvertToString(dr["Province"]);
                string city = ConvertService.ConvertToString(dr["City"]);
                string region = ConvertService.ConvertToString(dr["Region"]);

                //则全为空，否则全不为空
                if (!(!string.IsNullOrWhiteSpace(logisticsID) && !string.IsNullOrWhiteSpace(province) && !string.IsNullOrWhiteSpace(city) && !string.IsNullOrWhiteSpace(region)))
                {
                    index = dsMain.Tables[0].Rows.IndexOf(dr);
                    break;
                }
            }
            if (index != -1)
            {
                BusinessCommon.ShowMessage("存在不完整记录，请检查！", "");
                return false;
            }
            return true;
        }

        private void ToolbarSave_Click(object sender, ItemClickEventArgs e)
        {
            // PostEditor pushes the value still in the active cell editor into the DataRow,
            // otherwise the last typed value would miss both the check and the save.
            gridView1.PostEditor();
            if (!SaveBeforeCheck()) return;
            DataTable dtReturn = KS2_ExpressCompanySetting.Save(dsMain).Result.Tables[0];
            if (GenericCommon.IsHasRow(dtReturn))
            {
                // New rows still carry the AutoID 0 set in InitNewRow; each is matched to a
                // returned row by its four key fields and takes the server's AutoID, which
                // IsExistOfDataBase later compares against to recognise the row itself.
                foreach (DataRow dr in dsMain.Tables[0].Rows)
                {
                    if (ConvertService.ConvertToString(dr["AutoID"]).Trim() == "0")
                    {
                        DataRow drReturn = GenericCommon.GetDataRowByDataTableSelect(dtReturn, string.Format("LogisticsID='{0}'AND Province='{1}' AND City='{2}' AND Region='{3}'", dr["LogisticsID"], dr["Province"], dr["City"], dr["Region"]));
                        if (drReturn != null)
                        {
                            dr["AutoID"] = drReturn["AutoID"];
                        }
                    }
                }
            }
            BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "保存", "", "");
            XtraMessageBox.Show(LanguageManager.GetLanguage("", "SaveSucceed", "保存成功！"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            // AcceptChanges runs after the AutoIDs are copied, so every row is Unchanged,
            // including those new IDs, before editing resumes.
            dsMain.AcceptChanges();
            CurrentEditStatus = EditStatus.Display;
            SetControlStatus(CurrentEditStatus);

        }

        private void ToolbarDelete_Click(object sender, ItemClickEventArgs e)
        {
            // Stops with a message when nothing is loaded or the grid is empty.
            if (dsMain == null || gridView1.RowCount <= 0)
            {
                XtraMessageBox.Show("请选中需要删除的记录！", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // Clone copies only the schema; each selected row's values are added to it as a new
            // row, and that copy is what the server Delete receives.
            DataSet ds = dsMain.Clone();
            int[] selectedRows = gridView1.GetSelectedRows();
            // Walking the selection from last to first keeps the remaining handles valid: with
            // rows 1 and 3 selected, row 3 goes first, whereas deleting row 1 first would shift
            // row 3 to handle 2.
            for (int i = selectedRows.Length - 1; i >= 0; i--)
            {
                int rowIndex = selectedRows[i];
                DataRow dr = gridView1.GetDataRow(rowIndex);
                ds.Tables[0].Rows.Add(dr.ItemArray);
                gridView1.DeleteRow(rowIndex);
            }
            gridView1.PostEditor();//提交编辑状态
            gridView1.UpdateCurrentRow();//同上函数
            // The removals are committed to dsMain before the server call, so a later Cancel
            // cannot bring these rows back.
            dsMain.AcceptChanges();
            KS2_ExpressCompanySetting.Delete(ds);
            BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "删除", "", "");
            XtraMessageBox.Show(LanguageManager.GetLanguage("", "SaveSucceed", "删除成功！"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void ToolbarCancel_Click(object sender, ItemClickEventArgs e)
        {
            // The No button is the default, so pressing Enter keeps the edits; Yes discards every
            // change made since the last find, save or delete.
            if (XtraMessageBox.Show("数据未保存，是否撤消？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)

            {
                CurrentEditStatus = EditStatus.Display;
                SetControlStatus(CurrentEditStatus);
                dsMain.RejectChanges();

            }
            else
            {
                return;
            }

        }

        /// <summary>
        /// If any sheet row failed validation the whole import stops and only the error list is
        /// shown; valid rows from the same file are not sent either.
        /// </summary>
        private void ToolbarImport_Click(object sender, ItemClickEventArgs e)
        {
            DataTable dtErrorInfo = null;
            DataTable dtImport = GetImportData(out dtErrorInfo);
            if (GenericCommon.IsHasRow(dtErrorInfo))
            {
                GridViewerForm frmErrInfo = new GridViewerForm(dtErrorInfo);
                frmErrInfo.FieldCaptionListStrings = "公司编号,省份,城市,区或县,错误信息";
                frmErrInfo.FieldListStrings = "LogisticsID,Province,City,Region,ErrorInfo";
                frmErrInfo.ShowDialog();
                return;
            }
            if (GenericCommon.IsHasRow(dtImport))
            {
                KS2_ExpressCompanySetting.Import(GenericCommon.GetDataTableDataSet(dtImport));
                BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "导入", "", "");
                BusinessCommon.ShowMessage("导入成功！", "");
                // The grid is reloaded through btnFind_Click with the current filter, which
                // replaces dsMain and drops any unsaved edits in the grid.
                btnFind_Click(null,null);
            }
        }

        /// <summary>
        /// Writes an empty template with only the header row; the chosen file extension, not the
        /// filter entry, decides the workbook format.
        /// </summary>
        private void ToolbarExport_Click(object sender, ItemClickEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = "txt";
            saveFileDialog.Filter = "All files (*.*)|*.*|Excel Files(*.xls)|*.xls|Excel Files(*.xlsx)|*.xlsx";
            saveFileDialog.FileName = string.Format("{0}.xls", ModuleName);
            string fileName = "";
            IWorkbook wk = null;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                fileName = saveFileDialog.FileName;
                FileInfo file = new FileInfo(saveFileDialog.FileName);
                // An .xls name gets the older binary workbook and .xlsx the newer one; any other
                // extension, possible through the All files filter, is refused.
                if (file.Extension.Equals(".xls", StringComparison.OrdinalIgnoreCase))
                {
                    wk = new HSSFWorkbook();
                }
                else if (file.Extension.Equals(".xlsx", StringComparison.OrdinalIgnoreCase))
                {
                    wk = new XSSFWorkbook();
                }
                else
                {
                    BusinessCommon.ShowMessage("不支持该类型文件", "");
                    return;
                }
            }
            else
            {
                return;
            }

            ISheet sheet = wk.CreateSheet("Sheet1");
            sheet.DefaultColumnWidth = 15;

            //添加表头               
            IRow row = sheet.CreateRow(0);
            row.CreateCell(0).SetCellValue("公司编号");
            row.CreateCell(1).SetCellValue("省份");
            row.CreateCell(2).SetCellValue("城市");
            row.CreateCell(3).SetCellValue("区或县");

            // FileMode.Create overwrites an existing file with the same name.
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                wk.Write(fs);
                fs.Close();
            }
            BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "导出", "", "");
            if (File.Exists(fileName))
            {
                // Opens the template with whatever program the system associates with its
                // extension.
                System.Diagnostics.Process.Start(fileName);
            }
        }
        #endregion

        #region 界面设置


        /// <summary>
        /// Maps an edit state to control settings; the Display and Edit cases set Import and Delete
        /// after the generic SetBarItemStatus call inside the overload, so these calls override it.
        /// </summary>
        private void SetControlStatus(EditStatus currentEditStatus)
        {
            switch (currentEditStatus)
            {
                case EditStatus.Display:
                    SetControlStatus(false, currentEditStatus); //查询，浏览 
                    _BarManager.SetBarItemEnable(ToolbarItems.Import, true);
                    _BarManager.SetBarItemEnable(ToolbarItems.Delete, true);
                    break;
                case EditStatus.Find:
                    SetControlStatus(true, currentEditStatus);
                    break;
                case EditStatus.Edit:
                    SetControlStatus(true, currentEditStatus);
                    _BarManager.SetBarItemEnable(ToolbarItems.Import, false);
                    break;
            }
        }
        /// <summary>
        /// Grid editability and the Find button are opposites: edit mode disables Find, display
        /// mode makes the grid read-only and turns off row adding and deleting.
        /// </summary>
        private void SetControlStatus(bool edit, EditStatus currentEditStatus)
        {
            btnFind.Enabled = !edit;
            if (edit == false)
            {
                gridView1.OptionsBehavior.Editable = edit;
                gridView1.AllowAddRow = edit;
                gridView1.AllowDeleteRow = edit;
            }
            else
            {
                gridView1.OptionsBehavior.Editable = true;
                gridView1.AllowAddRow = edit;

                //编辑状态，除区和省市，其他均不能编辑
                foreach (GridColumn col in gridView1.Columns)
                {
                    col.OptionsColumn.AllowEdit = false;
                }

                gridView1.Columns["Province"].OptionsColumn.AllowEdit = true;
                gridView1.Columns["City"].OptionsColumn.AllowEdit = true;
                gridView1.Columns["Region"].OptionsColumn.AllowEdit = true;
            }

            _BarManager.SetBarItemStatus(currentEditStatus);

            // The two drop-down entries, import and template download, follow the inverse of edit,
            // so neither can run while rows are being edited.
            BarItem bi = _BarManager.GetBarItem(ToolbarItems.Import);
            
            PopupMenu popupMenu = null;
            if (bi != null)
                popupMenu = (PopupMenu)((BarButtonItem)bi).DropDownControl;
            if (popupMenu != null && popupMenu.ItemLinks.Count >= 0)
                popupMenu.ItemLinks[0].Item.Enabled = !edit;
            if (popupMenu != null && popupMenu.ItemLinks.Count >= 1)
                popupMenu.ItemLinks[1].Item.Enabled = !edit;
        }
        #endregion

        #region grid事件
        /// <summary>
        /// AutoID 0 marks the row as new so ToolbarSave_Click can copy the server ID back; focus
        /// goes to LogisticsID so Enter opens the company picker at once.
        /// </summary>
        private void gridView1_InitNewRow(object sender, DevExpress.XtraGrid.Views.Grid.InitNewRowEventArgs e)
        {
            gridView1.FocusedColumn = gridView1.Columns["LogisticsID"];
            gridView1.SetRowCellValue(e.RowHandle, "AutoID", 0);
        }

        /// <summary>
        /// Runs on every DataSource assignment, in Load and on each query, so captions, layout
        /// settings and column widths are reapplied to each new table.
        /// </summary>
        private void devGridControl1_DataSourceChanged(object sender, EventArgs e)
        {
            //个性化设置
            PropertisManager.GetGridViewPropertis(this.Name, Common.GlobalObject.UserID, gridView1, gridView1.Name);
            Dictionary<string, string> dictionary = new Dictionary<string, string>() {
                                                    {"LogisticsID","公司编号"},
                                                    {"LogisticsName","公司名称"},
                                                    {"Province","省份"},
                                                    {"City","城市"},
                                                    {"Region","区或县"}};
            LanguageManager.GridViewSetCaption(gridView1, "", dictionary, false);
            GenericCommon.GridViewBestFitColumns(gridView1);

            // The combo editors are attached only when not already in place, so the shared items
            // and their handlers are set up once, not on every rebind.
            if (gridView1.Columns["Province"].ColumnEdit != cboProvince)
            {
                gridView1.Columns["Province"].ColumnEdit = cboProvince;
                gridView1.Columns["City"].ColumnEdit = cboCity;
                gridView1.Columns["Region"].ColumnEdit = cboRegion;
                cboProvince.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                cboCity.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                cboRegion.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            }
            // AutoID stays in the table for the save and duplicate logic but is hidden from the
            // user.
            gridView1.Columns["AutoID"].Visible = false;
            gridView1.OptionsView.ColumnAutoWidth = false;
        }

        /// <summary>
        /// The filter comes from filterControl1; AcceptChanges marks the loaded rows Unchanged, and
        /// rebinding raises devGridControl1_DataSourceChanged.
        /// </summary>
        private void btnFind_Click(object sender, EventArgs e)
        {
            dsMain = KS2_ExpressCompanySetting.Find(filterControl1.GetFilter()).Result;
            dsMain.AcceptChanges();
            devGridControl1.DataSource = dsMain.Tables[0];
        }

        private void gridView1_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            // Only edits in the Province, City or Region columns, judged by the focused column,
            // trigger the duplicate check.
            if (gridView1.FocusedColumn.FieldName == "Province" || gridView1.FocusedColumn.FieldName == "City" || gridView1.FocusedColumn.FieldName == "Region")
            {
                CheckRepeat();
            }
        }

        /// <summary>
        /// With no argument the company ID is read from the focused row; with one it is a candidate
        /// from the picker not yet written to the row. The check runs only when all four values are
        /// non-empty, tries the grid first and then the database, and returns false on a duplicate.
        /// </summary>
        private bool CheckRepeat(string _logisticsID = "")
        {
            DataRow dr = gridView1.GetFocusedDataRow();

            string logisticsID = "";

            if (_logisticsID == "")
                logisticsID = ConvertService.ConvertToString(dr["logisticsID"]).Trim();
            else
                logisticsID = _logisticsID;


            string province = ConvertService.ConvertToString(dr["Province"]);
            string city = ConvertService.ConvertToString(dr["City"]);
            string region = ConvertService.ConvertToString(dr["Region"]);

            if (!string.IsNullOrEmpty(logisticsID) && !string.IsNullOrEmpty(province) && !string.IsNullOrEmpty(city) && !string.IsNullOrEmpty(region))
            {
                if (IsExist(logisticsID, province, city, region))
                {
                    // Only a cell edit, where no ID was passed, clears the focused cell; for a
                    // picker candidate nothing is cleared and the caller skips writing the ID.
                    IsExistAfter(_logisticsID == "");
                    return false;
                }

                if (IsExistOfDataBase(dr["AutoID"].ToString(), logisticsID, province, city, region))
                {
                    IsExistAfter(_logisticsID == "");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Clears the focused cell when isHide is true, then shows the duplicate message in either
        /// case.
        /// </summary>
        private void IsExistAfter(bool isHide)
        {
            if (isHide)
                gridView1.SetFocusedRowCellValue(gridView1.FocusedColumn.FieldName, "");

            BusinessCommon.ShowMessage("快递公司，省份，城市,区或县不允许重复！", "");
        }

        /// <summary>
        /// 数据库中是否存在相同的记录
        /// </summary>
        /// <param name="AutoID"></param>
        /// <param name="logisticsID"></param>
        /// <param name="province"></param>
        /// <param name="city"></param>
        /// <param name="region"></param>
        /// <returns>true 表示已存在</returns>
        private bool IsExistOfDataBase(string AutoID, string logisticsID, string province, string city, string region)
        {
            // Single quotes are doubled so a value such as a'b stays inside its literal as a''b.
            string filter = string.Format("and LogisticsID='{0}' and Province='{1}' and City='{2}' and Region='{3}'", EscapeSqlValue(logisticsID), EscapeSqlValue(province), EscapeSqlValue(city), EscapeSqlValue(region));
            DataTable dt = Fgs.Agent.Generic.GetTableData("ks2_ExpressCompanySetting", "AutoID", filter).Tables[0];
            if (GenericCommon.IsHasRow(dt))
            {
                // Only the first match is compared; a match whose AutoID equals the caller's row
                // is that same row. Import passes an empty AutoID, so any non-empty stored ID
                // there counts as a duplicate.
                if (dt.Rows[0]["AutoID"].ToString() != AutoID)
                    return true;
            }
            return false;
        }

        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private bool IsExist(string logisticsID, string province, string city, string region)
        {
            // The check works on a copy, so AcceptChanges here, which drops rows marked Deleted,
            // leaves the bound table and its row states untouched.
            DataTable dt = ((DataTable)devGridControl1.DataSource).Copy();
            dt.AcceptChanges();
            DataRow dr_exist = null;
            string filter = string.Format("LogisticsID='{0}' and Province='{1}' and City='{2}' and Region='{3}'", logisticsID, province, city, region);
            DataRow[] drs = dt.Select(filter);

            // Every match is looked at: one that is not the focused row itself is a duplicate.
            foreach (DataRow dr in drs)
                if (gridView1.GetRowHandle(dt.Rows.IndexOf(dr)) != gridView1.FocusedRowHandle)
                    dr_exist = dr;

            // True only when the matching row found is not the focused row itself.
            if (dr_exist != null)
            {
                int rowIndex = dt.Rows.IndexOf(dr_exist);

                if (gridView1.GetRowHandle(rowIndex) == gridView1.FocusedRowHandle)
                    return false;
                return true;
            }
            else
            {
                return false;
            }

        }
        #endregion

        #region 导入方法

        /// <summary>
        /// Column order matters: the import and error tables are filled with positional Rows.Add
        /// calls in exactly this order.
        /// </summary>
        private DataTable CreateEmptyImportTable(bool isException)
        {
            DataTable dtImport = new DataTable();
            dtImport.Columns.Add("LogisticsID", typeof(String));
            dtImport.Columns.Add("Province", typeof(String));
            dtImport.Columns.Add("City", typeof(String));
            dtImport.Columns.Add("Region", typeof(String));
            if (isException)
                dtImport.Columns.Add("ErrorInfo", typeof(String));
            return dtImport;
        }

        /// <summary>
        /// 选择Excel文件并取得必要数据（datatable字段和sheet列一致，有错误时，返回错误信息）
        /// </summary>
        /// <param name="dtErrorInfo"></param>
        /// <returns>可以确保无异常的数据表</returns>
        private DataTable GetImportData(out DataTable dtErrorInfo)
        {
            // The error table is created before any dialog so the out parameter is assigned even
            // when the user cancels.
            dtErrorInfo = CreateEmptyImportTable(true);

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = "xls";
            openFileDialog.Filter = "Excel Files(*.xls)|*.xls|Excel Files(*.xlsx)|*.xlsx";
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return null;
            }
            //选择工作表
            SelectExcelSheetForm frmSelectSheet = new SelectExcelSheetForm();
            if (frmSelectSheet.ShowDialog() != DialogResult.OK)
            {
                return null;
            }
            String fileName = openFileDialog.FileName;
            // DoEvents lets the closed dialogs repaint before the wait form appears.
            Application.DoEvents();
            FormWaiting frmWaiting = new FormWaiting();
            frmWaiting.Show();
            DataTable dtImport = CreateEmptyImportTable(false);
            try
            {
                using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite))
                {
                    IWorkbook wk;
                    // The extension picks the parser; any name not ending in .xlsx is read as the
                    // older .xls format.
                    if (fileName.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
                    {
                        wk = new XSSFWorkbook(file);
                    }
                    else
                    {
                        wk = new HSSFWorkbook(file);
                    }
                    ISheet sheet = wk.GetSheet(frmSelectSheet.SheetName);
                    if (sheet == null)
                    {
                        BusinessCommon.ShowMessage(LanguageManager.GetLanguage("", "", "工作表不正确，请检查！"), "");
                        // Returning here still runs the finally block, which closes the wait form.
                        return null;
                    }
                    // The first row is taken to be the header. For example, FirstRowNum 0 and
                    // LastRowNum 10 give 10, one step for each of the 10 data rows read.
                    frmWaiting.ProgressBarLength = sheet.LastRowNum - sheet.FirstRowNum;
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        frmWaiting.SetProgressValue();
                        IRow row = sheet.GetRow(i);
                        if (row == null)
                            continue;
                        // Rows whose second cell holds the header text, or whose first cell is
                        // blank, are skipped without an error entry.
                        if (ConvertService.ConvertToString(row.GetCell(1)).Trim() == "省份" || string.IsNullOrWhiteSpace(ConvertService.ConvertToString(row.GetCell(0)).Trim()))
                            continue;

                        string logisticsID = ConvertService.ConvertToString(row.GetCell(0)).Trim();
                        string province = ConvertService.ConvertToString(row.GetCell(1)).Trim();
                        string city = ConvertService.ConvertToString(row.GetCell(2)).Trim();
                        string region = ConvertService.ConvertToString(row.GetCell(3)).Trim();

                        // Each row passes four checks in order, company, province, city within the
                        // province and region within the city; the first failure is logged with
                        // its reason and the row is skipped.
                        DataRow[] drSelected = dtCompany.Select(string.Format("LogisticsID='{0}'", logisticsID));
                        if (drSelected == null || drSelected.Length == 0)
                        {
                            dtErrorInfo.Rows.Add(logisticsID, province, city, region, "公司编号不存在");
                            continue;
                        }

                        drSelected = dtProvince.Select(string.Format("Name='{0}'", province));
                        if (drSelected == null || drSelected.Length == 0)
                        {
                            dtErrorInfo.Rows.Add(logisticsID, province, city, region, "省份不存在");
                            continue;
                        }

                        // Cities and regions are looked up per row, so each checked row costs two
                        // KS2_Area calls.
                        DataTable dtCity = KS2_Area.SelectByName(province).Tables[0];
                        drSelected = dtCity.Select(string.Format("Name='{0}'", city));
                        // The same value the grid offers as its extra region entry is accepted
                        // here for the city and the region even though it is not in the KS2_Area
                        // list.
                        if ((drSelected == null || drSelected.Length == 0) && city.Trim() != "全部")
                        {
                            dtErrorInfo.Rows.Add(logisticsID, province, city, region, province + "不存在" + city);
                            continue;
                        }

                        DataTable dtRegion = KS2_Area.SelectByName(city).Tables[0];
                        drSelected = dtRegion.Select(string.Format("Name='{0}'", region));
                        if ((drSelected == null || drSelected.Length == 0) && region.Trim() != "全部")
                        {
                            dtErrorInfo.Rows.Add(logisticsID, province, city, region, city + "不存在" + region);
                            continue;
                        }

                        // A combination already in the database, or in an earlier row of the same
                        // file, is rejected.
                        if (IsExistOfDataBase("", logisticsID, province, city, region)
                            || dtImport.Select(string.Format("LogisticsID='{0}' and Province='{1}' and City='{2}' and Region='{3}'", logisticsID, province, city, region)).Length > 0)
                        {
                            dtErrorInfo.Rows.Add(logisticsID, province, city,region, "该组合已存在");
                            continue;
                        }

                        dtImport.Rows.Add(logisticsID, province, city, region);
                    }
                    file.Close();

                    // The workbook is written back over the chosen file after it has been read.
                    using (FileStream file1 = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite))
                    {
                        wk.Write(file1);
                        file1.Close();
                    }
                }
                // AcceptChanges leaves every import row Unchanged before the table is wrapped and
                // sent.
                dtImport.AcceptChanges();
                return dtImport;
            }
            finally
            {
                if (frmWaiting != null)
                {
                    frmWaiting.Close();
                }
            }
        }
        #endregion

        /// <summary>
        /// 查询公司
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridView1_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter on a data row in the LogisticsID column opens the company picker; other
            // keys and columns fall through.
            if (e.KeyCode != Keys.Return || gridView1.GetFocusedDataRow() == null) return;
            if (gridView1.FocusedColumn.FieldName == "LogisticsID")
            {
                // The list is reloaded here only when Load did not leave one in place.
                if (dtCompany == null)
                {
                    dtCompany = Fgs.Agent.Generic.SelectTableDataByID("KS2_Logistics", "LogisticsName,LogisticsID", "", "");
                    dtCompany.Columns["LogisticsID"].Caption = "公司编号";
                    dtCompany.Columns["LogisticsName"].Caption = "公司名称";
                }

                SelectForm select = new SelectForm();
                select.FormID = "快递公司";
                select.Text = "选择快递公司";
                select.FilterFieldID = "LogisticsID";
                select.FilterTagID = "快递公司编号";
                select.FilterTable = dtCompany;

                if (select.ShowDialog() == DialogResult.OK)
                {
                    DataRow dr_company = select.DataRowReturn;
                    string numberCode = ConvertService.ConvertToString(dr_company["LogisticsID"]);

                    // The picked ID is checked as a candidate before it is written; on a duplicate
                    // the row keeps its old company and a message is shown.
                    if (CheckRepeat(numberCode))
                    {
                        //单据数据源行
                        gridView1.SetRowCellValue(gridView1.FocusedRowHandle, "LogisticsID", numberCode);
                        // The company name is written alongside the ID so the grid shows both
                        // without another lookup.
                        gridView1.SetRowCellValue(gridView1.FocusedRowHandle, "LogisticsName", ConvertService.ConvertToString(dr_company["LogisticsName"]));
                    }
                }
            }
        }
    }
}
