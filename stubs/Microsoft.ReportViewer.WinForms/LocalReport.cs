// Stand-in for Microsoft.Reporting.WinForms.LocalReport (Microsoft Report Viewer): holds what the
// program gives a report (data sources, the embedded definition's name, parameters); Refresh
// re-shows it in the owning ReportViewer stand-in. The definition itself is not read.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Reporting.WinForms
{
    public class LocalReport
    {
        private readonly Action _refresh;

        internal LocalReport(Action refresh)
        {
            _refresh = refresh;
            DataSources = new Collection<ReportDataSource>();
            Parameters = new List<ReportParameter>();
        }

        public IList<ReportDataSource> DataSources { get; private set; }

        public string ReportEmbeddedResource { get; set; }

        public bool EnableExternalImages { get; set; }

        internal List<ReportParameter> Parameters { get; private set; }

        // A parameter set again replaces the earlier value of the same name.
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (ReportParameter p in parameters)
            {
                Parameters.RemoveAll(x => x.Name == p.Name);
                Parameters.Add(p);
            }
        }

        public void Refresh()
        {
            _refresh();
        }
    }
}
