namespace Weldemex.BI.Data.Service
{
    /// <summary>
    /// Dane o użytkowniku
    /// </summary>
    public class PermissionRequest
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
