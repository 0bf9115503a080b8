// Log, NLog, IViewModel and BaseViewModel import Weldemex.Util, which stands nowhere; none of its types is used.
namespace Weldemex.Util
{
}
