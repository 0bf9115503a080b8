// Namespaces that files of this folder import and that stand nowhere; none of their types is used.
namespace Weldemex.BI.Framework.Extensions { }
namespace Weldemex.BI.Data.View.Dialog { }
namespace Weldemex.BI.UserControls.Helper { }
namespace Weldemex.BI.UserControls.Project.Model { }
namespace Weldemex.BI.UserControls.UserControl { }
