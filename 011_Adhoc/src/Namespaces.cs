// Namespaces that files of this folder import and that stand nowhere; none of their types is used.
namespace Weldemex.BI.Data.LoaderSavers { }
namespace Weldemex.BI.Framework.Messages { }
