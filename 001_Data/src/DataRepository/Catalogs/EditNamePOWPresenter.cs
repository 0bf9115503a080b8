/*
 * Keeps the name and description of a Catalog passed in as object and writes edits back to it. The
 * constructor copies the current values into nazwa and opis. UpdateGroup overwrites both on the
 * same Catalog instance, records the current user as author and saves it through CatalogService.
 */
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;

namespace Weldemex.BI.Data.View
{
    public class EditNamePOWPresenter
    {
        public string nazwa;
        public string opis;
        private readonly Catalog grupa;

        public EditNamePOWPresenter(object pGrupa)
        {
            Initialize();
            // A null argument leaves nazwa and opis null.
            grupa = (Catalog)pGrupa;
            if (grupa != null)
            {
                nazwa = grupa.Name;
                opis = grupa.Description;
            }
        }

        private void Initialize()
        {
        }

        public void UpdateGroup(string name, string opis)
        {
            grupa.Name = name;
            grupa.Description = opis;
            grupa.AuthorId = PermissionService.CurentUserId;
            CatalogService.UpdateGroup(grupa);
        }
    }
}
