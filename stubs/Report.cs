// Stand-in for the host platform's report API (Kingdee.BOS.Contracts.Report, Kingdee.BOS.Core.Report,
// Kingdee.BOS.Core.Enums, Kingdee.BOS.Core.Metadata.FieldElement, Kingdee.BOS.Orm.DataEntity): what the
// report plug-ins call, and what a host reads back from them. The host itself is not here; the example
// does its part.
using System.Collections.Generic;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Orm.DataEntity
{
    public class DynamicObject
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }
    }
}

namespace Kingdee.BOS.Core.Enums
{
    public class BOSEnums
    {
        public enum Enu_SummaryType
        {
            SUM
        }
    }
}

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    public class DecimalControlField
    {
        public string ByDecimalControlFieldName { get; set; }
        public string DecimalControlFieldName { get; set; }
    }
}

namespace Kingdee.BOS.Core.Report
{
    public enum ReportType
    {
        REPORT_NORMAL,
        REPORT_LIST
    }

    public class FilterParameter
    {
        public DynamicObject CustomFilter { get; } = new DynamicObject();
    }

    public interface IRptParams
    {
        FilterParameter FilterParameter { get; }
    }

    /// <summary>The filter that the host fills from what the user chose and hands to the report.</summary>
    public class RptParams : IRptParams
    {
        public FilterParameter FilterParameter { get; } = new FilterParameter();
    }

    public class ReportHeader
    {
        public string Key { get; private set; }
        public LocaleValue Caption { get; private set; }
        public List<ReportHeader> Children { get; } = new List<ReportHeader>();

        public ReportHeader AddChild(string key, LocaleValue caption, SqlStorageType colType)
        {
            var child = new ReportHeader { Key = key, Caption = caption };
            Children.Add(child);
            return child;
        }
    }

    public class ReportTitles
    {
        public List<KeyValuePair<string, string>> Titles { get; } = new List<KeyValuePair<string, string>>();

        public void AddTitle(string key, string value)
        {
            Titles.Add(new KeyValuePair<string, string>(key, value));
        }
    }

    public class SummaryField
    {
        public SummaryField(string key, Enums.BOSEnums.Enu_SummaryType summaryType)
        {
            Key = key;
            SummaryType = summaryType;
        }

        public string Key { get; }
        public Enums.BOSEnums.Enu_SummaryType SummaryType { get; }
    }
}

namespace Kingdee.BOS.Contracts.Report
{
    public class ReportProperty
    {
        public string IdentityFieldName { get; set; }
        public ReportType ReportType { get; set; }
        public bool IsGroupSummary { get; set; }
        public LocaleValue ReportName { get; set; }
    }

    /// <summary>
    /// Base of a report plug-in. The host sets Context, calls Initialize, the headers, the summary
    /// columns, BuilderReportSqlAndTempTable and GetReportTitles, and shows the temporary table.
    /// </summary>
    public abstract class SysReportBaseService
    {
        public Context Context { get; set; }

        public ReportProperty ReportProperty { get; private set; }

        /// <summary>Row number column ordered by {0}; it fills FIDENTITYID, the key of the report's rows.</summary>
        protected string KSQL_SEQ { get; set; } = "ROW_NUMBER() OVER(ORDER BY {0}) FIDENTITYID";

        public virtual void Initialize()
        {
            ReportProperty = new ReportProperty();
        }

        public virtual ReportHeader GetReportHeaders(IRptParams filter) => new ReportHeader();

        public virtual List<SummaryField> GetSummaryColumnInfo(IRptParams filter) => new List<SummaryField>();

        public virtual void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
        }

        public virtual ReportTitles GetReportTitles(IRptParams filter) => new ReportTitles();
    }
}
