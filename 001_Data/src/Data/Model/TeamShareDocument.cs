/*
 * Sharing entry for a team; it adds the numeric team Id to ShareDocument.
 */
namespace Weldemex.BI.Data.Model
{
    public class TeamShareDocument : ShareDocument
    {
        public int Id
        {
            get { return GetProperty(() => Id); }
            set { SetProperty(() => Id, value); }
        }
    }
}
