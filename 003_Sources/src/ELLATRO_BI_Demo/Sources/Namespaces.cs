// App and WinSplash import Weldemex.BI.Data.Translate, which stands nowhere; none of its types is used.
namespace Weldemex.BI.Data.Translate { }
