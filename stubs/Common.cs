// Stand-in for the shell's libraries Torvoza.Common and Torvoza.Core.
using System;
using System.Data;
using DevExpress.XtraGrid.Views.Grid;

namespace Torvoza.Common
{
    public static class GlobalObject
    {
        public static string UserID;
    }

    public static class GenericCommon
    {
        public static bool IsHasRow(DataTable table)
        {
            return table != null && table.Rows.Count > 0;
        }

        public static DataRow GetDataRowByDataTableSelect(DataTable table, string filter)
        {
            DataRow[] rows = table.Select(filter);
            return rows.Length > 0 ? rows[0] : null;
        }

        public static DataSet GetDataTableDataSet(DataTable table)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(table.Copy());
            return ds;
        }

        public static void GridViewBestFitColumns(GridView view)
        {
            view.GridControl.AutoResizeColumns();
        }
    }
}

namespace Torvoza.Core
{
    public static class ConvertService
    {
        public static string ConvertToString(object value)
        {
            return value == null || value is DBNull ? "" : value.ToString();
        }
    }
}
