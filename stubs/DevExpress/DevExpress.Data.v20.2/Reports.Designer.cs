// Stand-in for DevExpress Reporting (report layout) and Diagram core v20.2 (not served here): types and members the project uses; they do nothing.
namespace DevExpress.XtraReports.UI
{
    public class XRControl { public object Tag { get; set; } }
}

namespace DevExpress.XtraReports.Native { internal static class NamespaceAnchor { } }
namespace DevExpress.Mvvm.ModuleInjection.Native { internal static class NamespaceAnchor { } }

namespace DevExpress.Diagram.Core
{
    public interface ITransaction { }
    public enum TransactionContext { UserInterface, Verification }
}

namespace DevExpress.Diagram.Core.Native
{
    public class TransactionWithContext
    {
        public TransactionWithContext(ITransaction transaction, TransactionContext context) { }
    }
}

namespace DevExpress.DataAccess.Native.Json { internal static class NamespaceAnchor { } }
