// Stand-in for Microsoft.Reporting.WinForms.ReportParameter (Microsoft Report Viewer): a report
// parameter's name and value.
namespace Microsoft.Reporting.WinForms
{
    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        internal string Name { get; private set; }

        internal string Value { get; private set; }
    }
}
