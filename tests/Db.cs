// Seeds the MariaDB database that stubs/db.sh starts, with parameterised commands, and reads a report
// back as the example (the host's part) shows it.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS.App.Data;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace weltetra.Tests
{
    static class Db
    {
        /// <summary>Empties every table but spt_values.</summary>
        public static void Clean()
        {
            using var connection = new MySqlConnection(DBUtils.ConnectionString);
            connection.Open();
            var tables = new List<string>();
            using (var reader = new MySqlCommand("show tables", connection).ExecuteReader())
            {
                while (reader.Read()) tables.Add(reader.GetString(0));
            }
            foreach (var table in tables.Where(t => t != "spt_values"))
            {
                new MySqlCommand("truncate table " + table, connection).ExecuteNonQuery();
            }
        }

        /// <summary>Inserts one row, its values in the column order of stubs/schema.sql.</summary>
        public static void Insert(string table, params object[] values)
        {
            using var connection = new MySqlConnection(DBUtils.ConnectionString);
            connection.Open();
            var command = new MySqlCommand("insert into " + table + " values (" + string.Join(",", values.Select((v, i) => "@p" + i)) + ")", connection);
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// M1 in group 0501 (cost F_KD_DECIMAL 2 * 1.16 * FCostPrice * qty), M2 in group 0201 priced 30 by the
        /// active price list; a forbidden list prices it 99.
        /// </summary>
        public static void Materials()
        {
            Insert("T_BD_MATERIALGROUP", 1, "0501");
            Insert("T_BD_MATERIALGROUP", 2, "0201");
            Insert("T_BD_MATERIALGROUP_L", 1, 2052);
            Insert("T_BD_MATERIALGROUP_L", 2, 2052);
            Insert("T_BD_MATERIAL", 1, "M1", 1, 2m);
            Insert("T_BD_MATERIAL", 2, "M2", 2, 0m);
            Insert("T_BD_MATERIAL_L", 1, 2052);
            Insert("T_BD_MATERIAL_L", 2, 2052);
            Insert("T_SAL_PRICELIST", 1, "A");
            Insert("T_SAL_PRICELIST", 2, "B");
            Insert("T_SAL_PRICELISTENTRY", 1, 1, 2, 30m, "2023-01-01", "2099-12-31");
            Insert("T_SAL_PRICELISTENTRY", 2, 2, 2, 99m, "2023-01-01", "2099-12-31");
        }

        /// <summary>A sales-out of one line: region, salesperson, material, quantity, amount, cost price.</summary>
        public static void Sale(int id, string date, string region, int salesman, int material, decimal qty, decimal amount, decimal costPrice)
        {
            Insert("T_SAL_OUTSTOCK", id, date, region, salesman);
            Insert("T_SAL_OUTSTOCKENTRY", id, material, qty);
            Insert("T_SAL_OUTSTOCKENTRY_F", id, id, amount, costPrice);
        }

        public static void Return(int id, string date, string region, int salesman, decimal amount)
        {
            Insert("T_SAL_RETURNSTOCK", id, date, region, salesman);
            Insert("T_SAL_RETURNSTOCKENTRY_F", id, id, amount);
        }

        /// <summary>The report's rows as "value|value|…" in header order, sorted.</summary>
        public static List<string> Lines(string reportClass, string date, string date1, string salesmanId, out List<KeyValuePair<string, string>> titles)
        {
            var shown = Example.Program.Show(reportClass, date, date1, salesmanId);
            titles = shown.Titles.Titles;
            return shown.Rows.Rows.Cast<DataRow>()
                .Select(r => string.Join("|", shown.Header.Children.Select(c => r[c.Key])))
                .OrderBy(l => l, System.StringComparer.Ordinal).ToList();
        }
    }
}
