// Stand-in for DevExpress WPF Spreadsheet v20.2 (not served here): its XAML namespace; its types come with the spreadsheet part (002).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/spreadsheet", "DevExpress.Xpf.Spreadsheet")]
