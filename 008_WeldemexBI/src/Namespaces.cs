// Namespaces that LoginView and UserListViewModel import and that stand nowhere; none of their types is used.
namespace Weldemex.BI.Data.Danefirmowe.Entities { }
namespace Weldemex.BI.Data.Model.DTO { }
