// Stand-in for Microsoft.Reporting.WinForms.ReportViewer (Microsoft Report Viewer, a report
// renderer): a Windows Forms control that shows, instead of the rendered report definition, a
// heading line with the report's name and parameters, and the rows of its first data source in a grid.
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public class ReportViewer : UserControl
    {
        private readonly Label _heading = new Label { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(4) };
        private readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
        private LocalReport _localReport;

        public ReportViewer()
        {
            Controls.Add(_grid);
            Controls.Add(_heading);
            Reset();
        }

        public LocalReport LocalReport
        {
            get { return _localReport; }
        }

        public void Reset()
        {
            _localReport = new LocalReport(RefreshReport);
            _heading.Text = "";
            _grid.DataSource = null;
        }

        public void RefreshReport()
        {
            string report = (_localReport.ReportEmbeddedResource ?? "").Replace(".rdlc", "");
            report = report.Substring(report.LastIndexOf('.') + 1);
            _heading.Text = string.Join("    ", new[] { report }.Concat(_localReport.Parameters.Select(p => p.Name + ": " + p.Value)));
            _grid.DataSource = _localReport.DataSources.Count > 0 ? _localReport.DataSources[0].Value : null;
        }
    }
}
