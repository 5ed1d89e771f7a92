// Stand-in for the host platform's Kingdee.BOS types that the report plug-ins use: the user's context,
// locale-bound text and the column storage types. Only the members the plug-ins call.
using System.Globalization;

namespace Kingdee.BOS
{
    public class Context
    {
        public CultureInfo UserLocale { get; set; } = CultureInfo.CurrentCulture;
    }

    public class LocaleValue
    {
        private readonly string value;

        public LocaleValue(string value, int lcid)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }

    public enum SqlStorageType
    {
        Sqlvarchar,
        SqlDecimal
    }
}
