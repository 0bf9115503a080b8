// Namespaces that files of this folder import and that stand nowhere; none of their types is used.
namespace Weldemex.BI.DataServices.Excel { }
namespace Weldemex.BI.UserControls.Extensions { }
namespace Weldemex.BI.UserControls.Forms { }
