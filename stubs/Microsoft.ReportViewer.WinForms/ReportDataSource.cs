// Stand-in for Microsoft.Reporting.WinForms.ReportDataSource (Microsoft Report Viewer): a named
// data set (a DataTable) for a report.
using System.Data;

namespace Microsoft.Reporting.WinForms
{
    public class ReportDataSource
    {
        public ReportDataSource(string name, DataTable dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        internal string Name { get; private set; }

        internal DataTable Value { get; private set; }
    }
}
