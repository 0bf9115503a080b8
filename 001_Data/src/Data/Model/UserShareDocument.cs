namespace Weldemex.BI.Data.Model
{
    public class UserShareDocument : ShareDocument
    {
        /// <summary>
        /// A string, matching UserId on the user link rows.
        /// </summary>
        public string Id
        {
            get { return GetProperty(() => Id); }
            set { SetProperty(() => Id, value); }
        }
    }
}
