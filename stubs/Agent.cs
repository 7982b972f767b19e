// Stand-in for the application server behind Torvoza.Kingshop.Agent and Fgs.Agent: it runs in
// process and keeps its tables in one XML data file, named by the environment variable
// KINGSHOP_DATA (default: Kingshop/kingshop.xml in the user's local application data), seeded
// from seed.xml when the file is missing.
using System;
using System.Data;
using System.IO;
using Torvoza.Core;

namespace Torvoza.Kingshop.Agent
{
    public class AgentResult
    {
        public DataSet Result { get; set; }
    }

    public static class DataStore
    {
        public const string Settings = "ks2_ExpressCompanySetting";

        public static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("KINGSHOP_DATA")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Kingshop", "kingshop.xml");
            }
        }

        public static DataSet Load()
        {
            DataSet data = new DataSet("Kingshop");
            AddTable(data, "KS2_Area", "Name", "Type", "ParentName");
            AddTable(data, "KS2_Logistics", "LogisticsID", "LogisticsName");
            AddTable(data, Settings, "LogisticsID", "Province", "City", "Region").Columns.Add("AutoID", typeof(int)).SetOrdinal(0);
            AddTable(data, "OperateLog", "UserID", "OperateTime", "FileName", "ModuleName", "Operate");
            if (File.Exists(FilePath))
                data.ReadXml(FilePath, XmlReadMode.IgnoreSchema);
            else
                using (Stream seed = typeof(DataStore).Assembly.GetManifestResourceStream("seed.xml"))
                    data.ReadXml(seed, XmlReadMode.IgnoreSchema);
            data.AcceptChanges();
            return data;
        }

        public static void Save(DataSet data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            data.WriteXml(FilePath);
        }

        public static void Log(string userID, string fileName, string moduleName, string operate)
        {
            DataSet data = Load();
            data.Tables["OperateLog"].Rows.Add(userID, DateTime.Now.ToString("s"), fileName, moduleName, operate);
            Save(data);
        }

        public static DataSet ToDataSet(DataTable table)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }

        // Adds a setting with the next AutoID and the given row's values.
        public static DataRow Insert(DataTable settings, DataRow source)
        {
            int autoID = 1;
            foreach (DataRow row in settings.Rows)
                autoID = Math.Max(autoID, (int)row["AutoID"] + 1);
            DataRow target = settings.Rows.Add(autoID);
            Copy(source, target);
            return target;
        }

        public static void Copy(DataRow source, DataRow target)
        {
            foreach (DataColumn column in target.Table.Columns)
                if (column.ColumnName != "AutoID")
                    target[column] = source[column.ColumnName];
        }

        public static DataRow FindByID(DataTable settings, object autoID)
        {
            foreach (DataRow row in settings.Rows)
                if (row.RowState != DataRowState.Deleted && row["AutoID"].ToString() == autoID.ToString())
                    return row;
            return null;
        }

        private static DataTable AddTable(DataSet data, string name, params string[] columns)
        {
            DataTable table = data.Tables.Add(name);
            foreach (string column in columns)
                table.Columns.Add(column);
            return table;
        }
    }

    public static class KS2_ExpressCompanySetting
    {
        // Returns the settings that match every filter row, with the company name.
        public static AgentResult Find(DataSet filter)
        {
            DataSet data = DataStore.Load();
            DataTable settings = data.Tables[DataStore.Settings];
            DataTable result = settings.Clone();
            result.Columns.Add("LogisticsName").SetOrdinal(2);
            foreach (DataRow setting in settings.Rows)
            {
                DataRow row = result.NewRow();
                foreach (DataColumn column in settings.Columns)
                    row[column.ColumnName] = setting[column];
                foreach (DataRow company in data.Tables["KS2_Logistics"].Rows)
                    if (company["LogisticsID"].Equals(setting["LogisticsID"]))
                        row["LogisticsName"] = company["LogisticsName"];
                if (Matches(row, filter.Tables[0]))
                    result.Rows.Add(row);
            }
            result.AcceptChanges();
            return new AgentResult { Result = DataStore.ToDataSet(result) };
        }

        private static bool Matches(DataRow row, DataTable filter)
        {
            foreach (DataRow condition in filter.Rows)
            {
                string field = condition["FieldName"].ToString();
                if (!row.Table.Columns.Contains(field) || ConvertService.ConvertToString(row[field]) != condition["Value"].ToString())
                    return false;
            }
            return true;
        }

        // Stores added, changed and deleted rows; the result holds the stored rows with their AutoIDs.
        public static AgentResult Save(DataSet ds)
        {
            DataSet data = DataStore.Load();
            DataTable settings = data.Tables[DataStore.Settings];
            DataTable stored = settings.Clone();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                if (row.RowState == DataRowState.Added)
                    stored.ImportRow(DataStore.Insert(settings, row));
                else if (row.RowState == DataRowState.Modified)
                {
                    DataRow target = DataStore.FindByID(settings, row["AutoID"]);
                    DataStore.Copy(row, target);
                    stored.ImportRow(target);
                }
                else if (row.RowState == DataRowState.Deleted)
                    DataStore.FindByID(settings, row["AutoID", DataRowVersion.Original]).Delete();
            }
            DataStore.Save(data);
            return new AgentResult { Result = DataStore.ToDataSet(stored) };
        }

        public static void Delete(DataSet ds)
        {
            DataSet data = DataStore.Load();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                DataRow setting = DataStore.FindByID(data.Tables[DataStore.Settings], row["AutoID"]);
                if (setting != null)
                    setting.Delete();
            }
            DataStore.Save(data);
        }

        public static void Import(DataSet ds)
        {
            DataSet data = DataStore.Load();
            foreach (DataRow row in ds.Tables[0].Rows)
                DataStore.Insert(data.Tables[DataStore.Settings], row);
            DataStore.Save(data);
        }
    }

    public static class KS2_Area
    {
        // Areas of a level: 3 provinces, 4 cities, 5 districts.
        public static DataSet SelectByType(int type)
        {
            return Select("Type", type.ToString());
        }

        // The areas whose parent is the named area.
        public static DataSet SelectByName(string name)
        {
            return Select("ParentName", name);
        }

        private static DataSet Select(string field, string value)
        {
            DataTable areas = DataStore.Load().Tables["KS2_Area"];
            DataTable result = areas.Clone();
            foreach (DataRow area in areas.Rows)
                if (ConvertService.ConvertToString(area[field]) == value)
                    result.ImportRow(area);
            return DataStore.ToDataSet(result);
        }
    }
}

namespace Fgs.Agent
{
    using Torvoza.Kingshop.Agent;

    public static class Generic
    {
        // The listed fields of a table's rows: all rows when idField is empty.
        public static DataTable SelectTableDataByID(string tableName, string fields, string idField, string idValue)
        {
            DataTable table = DataStore.Load().Tables[tableName];
            DataTable result = table.Clone();
            foreach (DataRow row in table.Rows)
                if (idField == "" || ConvertService.ConvertToString(row[idField]) == idValue)
                    result.ImportRow(row);
            return new DataView(result).ToTable(tableName, false, fields.Split(','));
        }

        // The where text ("and A='x' and B='y'") is applied as it is, after its leading "and".
        public static DataSet GetTableData(string tableName, string fields, string where)
        {
            DataTable table = DataStore.Load().Tables[tableName];
            DataTable result = table.Clone();
            string filter = where.Trim();
            if (filter.StartsWith("and ", StringComparison.OrdinalIgnoreCase))
                filter = filter.Substring(4);
            foreach (DataRow row in table.Select(filter))
                result.ImportRow(row);
            return DataStore.ToDataSet(new DataView(result).ToTable(tableName, false, fields.Split(',')));
        }
    }
}
