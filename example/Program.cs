// The start. The host platform that loads the report plug-ins is not here, so this does its part and no
// more: it creates the report named by class, hands it a context and the filter, has it fill a temporary
// table and prints that table with its total row and titles.
//   dotnet run --project example -- DaQuPaiMinBaoBiao <start date> <end date>
//   dotnet run --project example -- XiaoShouYuanPaiMinBaoBiao <start date> <end date> [salesperson id]
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;

namespace weltetra.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: <DaQuPaiMinBaoBiao|XiaoShouYuanPaiMinBaoBiao> <start date> <end date> [salesperson id]");
                Environment.Exit(2);
            }
            var shown = Show(args[0], args[1], args[2], args.Length > 3 ? args[3] : "0");
            var keys = shown.Header.Children.Select(c => c.Key).ToList();
            Console.WriteLine(shown.Report.ReportProperty.ReportName);
            Console.WriteLine(string.Join("\t", shown.Header.Children.Select(c => c.Caption)));
            foreach (DataRow row in shown.Rows.Rows)
            {
                Console.WriteLine(string.Join("\t", keys.Select(k => row[k])));
            }
            var sums = shown.Sums.Where(s => s.SummaryType == BOSEnums.Enu_SummaryType.SUM).Select(s => s.Key).ToList();
            Console.WriteLine("合计\t" + string.Join("\t", keys.Skip(1).Select(k => sums.Contains(k) ? shown.Rows.Rows.Cast<DataRow>().Sum(r => r[k] as decimal? ?? 0).ToString() : "")));
            foreach (var title in shown.Titles.Titles)
            {
                Console.WriteLine(title.Key + ": " + title.Value);
            }
        }

        /// <summary>The host's part: runs the report of the class named and reads its table back in FIDENTITYID order.</summary>
        public static (SysReportBaseService Report, ReportHeader Header, List<SummaryField> Sums, DataTable Rows, ReportTitles Titles) Show(
            string reportClass, string date, string date1, string salesmanId)
        {
            var report = (SysReportBaseService)Activator.CreateInstance(Type.GetType("weltetra." + reportClass + ", weltetra", true));
            report.Context = new Context();
            var filter = new RptParams();
            filter.FilterParameter.CustomFilter["FDate"] = date;
            filter.FilterParameter.CustomFilter["FDate1"] = date1;
            filter.FilterParameter.CustomFilter["F_PAEZ_XiaoShouYuan_Id"] = salesmanId;
            report.Initialize();
            var header = report.GetReportHeaders(filter);
            var sums = report.GetSummaryColumnInfo(filter);
            string tableName = "TMP" + Guid.NewGuid().ToString("N");
            report.BuilderReportSqlAndTempTable(filter, tableName);
            var rows = new DataTable();
            // no table where the range has no month
            if (DBUtils.ExecuteDataSet(report.Context, "show tables").Tables[0].Rows.Cast<DataRow>().Any(r => string.Equals(r[0].ToString(), tableName, StringComparison.OrdinalIgnoreCase)))
            {
                rows = DBUtils.ExecuteDataSet(report.Context, "select * from " + tableName + " order by FIDENTITYID").Tables[0];
                DBUtils.Execute(report.Context, "drop table " + tableName);
            }
            return (report, header, sums, rows, report.GetReportTitles(filter));
        }
    }
}
