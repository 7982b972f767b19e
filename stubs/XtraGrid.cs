// Stand-in for DevExpress.XtraGrid (not served by any registry): a grid control on DataGridView and
// a view that reaches its rows through row handles (grid row indexes, in the data source's order).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : DataGridView
    {
        private GridView mainView;

        public GridControl()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            ReadOnly = true;
            MultiSelect = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            ViewCollection = new List<BaseView>();
        }

        public List<BaseView> ViewCollection { get; private set; }

        public GridView MainView
        {
            get { return mainView; }
            set { mainView = value; value.GridControl = this; }
        }

        // The view's columns are built before DataSourceChanged is raised.
        protected override void OnDataSourceChanged(EventArgs e)
        {
            mainView.PopulateColumns();
            base.OnDataSourceChanged(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only keys sent to the grid itself, not to its in-place editor.
            if (msg.HWnd == Handle && (keyData == Keys.Enter || keyData == Keys.Down))
            {
                KeyEventArgs e = new KeyEventArgs(keyData);
                mainView.OnKeyDown(e);
                if (e.Handled || keyData == Keys.Enter)
                    return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn : DataGridViewTextBoxColumn
    {
        public GridColumn()
        {
            // Header clicks never sort in this stub, while DevExpress columns sort on a header
            // click by default.
            SortMode = DataGridViewColumnSortMode.NotSortable;
            OptionsColumn = new OptionsColumn();
        }

        public string FieldName
        {
            get { return DataPropertyName; }
            set { DataPropertyName = value; Name = value; }
        }

        public string Caption
        {
            get { return HeaderText; }
            set { HeaderText = value; }
        }

        public OptionsColumn OptionsColumn { get; private set; }

        public RepositoryItemComboBox ColumnEdit { get; set; }
    }

    public class OptionsColumn
    {
        public OptionsColumn() { AllowEdit = true; }

        public bool AllowEdit { get; set; }
    }

    public class GridColumnCollection : List<GridColumn>
    {
        public GridColumn this[string fieldName] { get { return Find(c => c.FieldName == fieldName); } }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    /// <summary>
    /// Carries no data in this stub, while the DevExpress arguments give the row handle, the column
    /// and the new value.
    /// </summary>
    public class CellValueChangedEventArgs : EventArgs
    {
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

    public class InitNewRowEventArgs : EventArgs
    {
        public InitNewRowEventArgs(int rowHandle) { RowHandle = rowHandle; }

        public int RowHandle { get; private set; }
    }

    // One options class serves OptionsView, OptionsBehavior and OptionsSelection.
    public class GridViewOptions
    {
        private readonly GridView view;

        internal GridViewOptions(GridView view) { this.view = view; Editable = true; }

        /// <summary>
        /// Only stored in this stub, with no panel shown and a false start; in DevExpress it shows
        /// or hides the group panel above the column headers and starts true.
        /// </summary>
        public bool ShowGroupPanel { get; set; }
        public bool Editable { get; set; }

        /// <summary>
        /// Starts false in this stub, because DataGridView starts with AutoSizeColumnsMode None,
        /// while in DevExpress ColumnAutoWidth starts true.
        /// </summary>
        public bool ColumnAutoWidth
        {
            get { return view.GridControl.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill; }
            set { view.GridControl.AutoSizeColumnsMode = value ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None; }
        }

        public bool MultiSelect
        {
            get { return view.GridControl.MultiSelect; }
            set { view.GridControl.MultiSelect = value; }
        }
    }

    public class GridView : BaseView
    {
        private GridControl grid;
        private GridColumn focusedColumn;
        private int lastFocusedRow = -1;
        // The in-place editor of a cell whose column has a drop-down list (ColumnEdit).
        private readonly ComboBox editor = new ComboBox { Visible = false };
        private GridColumn editColumn;
        private int editRow;

        public GridView()
        {
            Columns = new GridColumnCollection();
            OptionsView = new GridViewOptions(this);
            OptionsBehavior = new GridViewOptions(this);
            OptionsSelection = new GridViewOptions(this);
            editor.SelectionChangeCommitted += (s, e) =>
            {
                editColumn.ColumnEdit.OnSelectedIndexChanged(editor);
                PostEditor();
            };
            editor.Leave += (s, e) => PostEditor();
        }

        public event InitNewRowEventHandler InitNewRow;
        public event CellValueChangedEventHandler CellValueChanged;
        public event EventHandler FocusedRowChanged;
        /// <summary>
        /// Raised in this stub only for Enter and Down pressed on the grid itself, through
        /// GridControl.ProcessCmdKey, while DevExpress raises KeyDown for every key the view
        /// receives.
        /// </summary>
        public event KeyEventHandler KeyDown;

        public GridControl GridControl
        {
            get { return grid; }
            set
            {
                if (grid == value)
                    return;
                grid = value;
                grid.MainView = this;
                grid.Controls.Add(editor);
                grid.CellClick += (s, e) => ShowEditor();
                grid.CurrentCellChanged += (s, e) =>
                {
                    PostEditor();
                    if (FocusedRowHandle != lastFocusedRow)
                    {
                        lastFocusedRow = FocusedRowHandle;
                        if (FocusedRowChanged != null)
                            FocusedRowChanged(this, EventArgs.Empty);
                    }
                };
            }
        }

        public GridColumnCollection Columns { get; private set; }
        public GridViewOptions OptionsView { get; private set; }
        public GridViewOptions OptionsBehavior { get; private set; }
        public GridViewOptions OptionsSelection { get; private set; }

        public int RowCount { get { return grid.Rows.Count; } }

        public int FocusedRowHandle
        {
            // With no current cell this gives -1 in this stub, while DevExpress gives
            // GridControl.InvalidRowHandle and uses negative handles such as -1 for group rows.
            get { return grid.CurrentCell == null ? -1 : grid.CurrentCell.RowIndex; }
            set
            {
                GridColumn column = FocusedColumn ?? Columns.Find(c => c.Visible);
                if (value >= 0 && value < RowCount && column != null)
                    grid.CurrentCell = grid.Rows[value].Cells[column.Index];
            }
        }

        public GridColumn FocusedColumn
        {
            get { return grid.CurrentCell == null ? focusedColumn : (GridColumn)grid.Columns[grid.CurrentCell.ColumnIndex]; }
            set
            {
                focusedColumn = value;
                if (grid.CurrentCell != null)
                    grid.CurrentCell = grid.Rows[grid.CurrentCell.RowIndex].Cells[value.Index];
            }
        }

        internal void PopulateColumns()
        {
            DataTable table = grid.DataSource as DataTable;
            if (table == null)
                return;
            // Every bind adds the data columns the view lacks in this stub, even when it already
            // has columns, while DevExpress creates columns automatically only for a view that has
            // none.
            foreach (DataColumn dataColumn in table.Columns)
            {
                if (Columns[dataColumn.ColumnName] != null)
                    continue;
                GridColumn column = new GridColumn { FieldName = dataColumn.ColumnName, Caption = dataColumn.ColumnName };
                Columns.Add(column);
                grid.Columns.Add(column);
            }
        }

        public DataRow GetDataRow(int rowHandle)
        {
            if (rowHandle < 0 || rowHandle >= RowCount)
                return null;
            DataRowView rowView = grid.Rows[rowHandle].DataBoundItem as DataRowView;
            return rowView == null ? null : rowView.Row;
        }

        public DataRow GetFocusedDataRow()
        {
            return GetDataRow(FocusedRowHandle);
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            DataRow row = GetDataRow(rowHandle);
            return row == null ? null : row[fieldName];
        }

        public object GetFocusedRowCellValue(string fieldName)
        {
            return GetRowCellValue(FocusedRowHandle, fieldName);
        }

        // Like the real grid, raises CellValueChanged for values set through the API too.
        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            DataRow row = GetDataRow(rowHandle);
            if (row == null)
                return;
            row[fieldName] = value ?? DBNull.Value;
            if (CellValueChanged != null)
                CellValueChanged(this, new CellValueChangedEventArgs());
        }

        public void SetFocusedRowCellValue(string fieldName, object value)
        {
            SetRowCellValue(FocusedRowHandle, fieldName, value);
        }

        public int[] GetSelectedRows()
        {
            List<int> handles = new List<int>();
            foreach (DataGridViewRow row in grid.SelectedRows)
                handles.Add(row.Index);
            if (handles.Count == 0 && FocusedRowHandle >= 0)
                handles.Add(FocusedRowHandle);
            handles.Sort();
            return handles.ToArray();
        }

        /// <summary>
        /// Gives the index back unchanged in this stub, while DevExpress maps a data source index
        /// to the row's handle after sorting, filtering and grouping.
        /// </summary>
        public int GetRowHandle(int dataSourceIndex)
        {
            return dataSourceIndex;
        }

        public void DeleteRow(int rowHandle)
        {
            DataRow row = GetDataRow(rowHandle);
            if (row != null)
                row.Delete();
        }

        public void PostEditor()
        {
            if (!editor.Visible)
                return;
            editor.Visible = false;
            if (editor.Text != Convert.ToString(GetRowCellValue(editRow, editColumn.FieldName)))
                SetRowCellValue(editRow, editColumn.FieldName, editor.Text);
        }

        public void UpdateCurrentRow()
        {
            grid.EndEdit();
        }

        private void ShowEditor()
        {
            GridColumn column = FocusedColumn;
            if (!OptionsBehavior.Editable || column == null || !column.OptionsColumn.AllowEdit || column.ColumnEdit == null || FocusedRowHandle < 0)
                return;
            editColumn = column;
            editRow = FocusedRowHandle;
            editor.DropDownStyle = column.ColumnEdit.TextEditStyle == TextEditStyles.DisableTextEditor ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            editor.Items.Clear();
            editor.Items.AddRange(column.ColumnEdit.Items.ToArray());
            editor.SelectedIndex = editor.Items.IndexOf(Convert.ToString(GetRowCellValue(editRow, column.FieldName)));
            editor.Bounds = grid.GetCellDisplayRectangle(column.Index, editRow, false);
            editor.Visible = true;
            editor.Focus();
        }

        internal void OnKeyDown(KeyEventArgs e)
        {
            if (KeyDown != null)
                KeyDown(this, e);
        }

        protected void OnInitNewRow(int rowHandle)
        {
            if (InitNewRow != null)
                InitNewRow(this, new InitNewRowEventArgs(rowHandle));
        }
    }
}
