/*
 * Manages a tree of catalogs, linked through ParentId, and the CatalogElement rows that assign
 * documents, by ElementId and DocumentType, to catalogs. Each method opens its own context, reads
 * or changes rows, and saves inside one using block, so calls share no state. Objects that are
 * returned outlive the context that loaded them. Deleting walks the parent links to remove a
 * catalog together with all its descendants. Document membership changes by adding, moving or
 * replacing link rows.
 */
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Weldemex.BI.Data.Service
{
    public static class CatalogService
    {
        /// <summary>
        /// Loads every catalog into memory and finds the one to delete by Id. It returns the
        /// catalog plus all its descendants after removing them, or an empty list if the Id is
        /// unknown. Example: catalogs 2 and 4 have parent 1, and 3 has parent 2; deleting 1 removes
        /// and returns 1, 2, 3 and 4.
        /// </summary>
        internal static List<Catalog> Delete(Catalog removed)
        {
            using (ApplicationDbContext context = ApplicationDbContext.GetInstance())
            {
                List<Catalog> allCatalogs = context.Catalog.ToList();
                var current = allCatalogs.FirstOrDefault(x => x.Id == removed.Id);
                if (current != null)
                {
                    List<Catalog> toRemoveCatalogs = new List<Catalog>() { current };
                    GetCatalogToRemove(allCatalogs, toRemoveCatalogs, current);
                    context.Catalog.RemoveRange(toRemoveCatalogs);
                    context.SaveChanges();
                    return toRemoveCatalogs;
                }
            }

            return new List<Catalog>();
        }

        /// <summary>
        /// Wyszukiwanie podkatalogów, aby można było je usunąć.
        /// </summary>
        private static void GetCatalogToRemove(List<Catalog> allCatalogs, List<Catalog> toRemove, Catalog current)
        {
            // Works depth-first: each direct child is added, then its own subtree, before the next
            // child. The recursion ends only if the ParentId links contain no cycle.
            foreach (var item in allCatalogs)
            {
                if (item.ParentId == current.Id)
                {
                    toRemove.Add(item);
                    GetCatalogToRemove(allCatalogs, toRemove, item);
                }
            }
        }

        /// <summary>
        /// Usunięcie raportów z katalogu.
        /// </summary>
        /// <param name="reports">Lista raportów</param>
        /// <param name="catalog">Obecny katalog.</param>
        internal static void RemoveFromGroup(List<int> reports, Catalog catalog)
        {
            using (ApplicationDbContext context = ApplicationDbContext.GetInstance())
            {
                // Matches the given catalog and the listed element ids, whatever their Type. An
                // empty list matches nothing, so no rows are removed.
                List<CatalogElement> toRemove = context.CatalogElement.Where(x => x.CatalogId == catalog.Id && reports.Contains(x.ElementId)).ToList();

                if (toRemove != null)
                {
                    context.CatalogElement.RemoveRange(toRemove);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Zmiana katalogu dla zaznaczonych raportów.
        /// </summary>
        internal static void ChangeGroup(IEnumerable<int> reportList, Catalog oldGroup, Catalog newGroup)
        {
            using (ApplicationDbContext context = ApplicationDbContext.GetInstance())
            {
                // The matching link rows stay tracked, so changing CatalogId in place and saving
                // moves them to newGroup.
                List<CatalogElement> toChange = context.CatalogElement.Where(x => x.CatalogId == oldGroup.Id && reportList.Contains(x.ElementId)).ToList();
                if (toChange != null)
                {
                    foreach (var item in toChange)
                        item.CatalogId = newGroup.Id;
                    context.SaveChanges();
                }
            }
        }

        internal static void AddReportToGroup(int elementId, Catalog group, Catalog oldGroup, bool change, DocumentType DocumentType)
        {
            using (ApplicationDbContext context = ApplicationDbContext.GetInstance())
            {
                // When change is true, oldGroup must not be null. The old link is removed only if
                // it exists, and both the removal and the new link are written by the one
                // SaveChanges call.
                if (change)
                {
                    var remove = context.CatalogElement.FirstOrDefault(x => x.CatalogId == oldGroup.Id && x.ElementId == elementId);
                    if (remove != null)
                        context.CatalogElement.Remove(remove);
                }

                // A new link to group is added whatever change is set to.
                CatalogElement add = new CatalogElement();
                add.CatalogId = group.Id;
                add.ElementId = elementId;
                add.Type = DocumentType;
                context.CatalogElement.Add(add);
                context.SaveChanges();
            }
        }

        internal static void MoveGroup(Catalog group)
        {
            using (ApplicationDbContext context = ApplicationDbContext.GetInstance())
            {
                var g = context.Catalog.FirstOrDefault(x => x.Id == group.Id);
                if (g == null)
                    return;
                // Only ParentId is copied, so a move leaves the name and description untouched. An
                // unknown Id does nothing.
                g.ParentId = group.ParentId;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Poprawa lub zmiana katalogu.
        /// </summary>
        internal static void UpdateGroup(Catalog catalog)
        {
            using (ApplicationDbContext context = ApplicationDbContext.GetInstance())
            {
                // An Id of 0 marks a new catalog, which is inserted with all its fields, ParentId
                // included.
                if (catalog.Id == 0)
                {
                    context.Catalog.Add(catalog);
                    context.SaveChanges();
                    return;
                }

                var old = context.Catalog.FirstOrDefault(x => x.Id == catalog.Id);
                if (old != null)
                {
                    // For an existing catalog only Name and Description are updated; moving it is
                    // done by MoveGroup.
                    old.Name = catalog.Name;
                    old.Description = catalog.Description;
                    context.SaveChanges();
                }
            }
        }

        public static IEnumerable<CatalogElement> GetCatalogItems(int id)
        {
            // ToList runs the query before the using block disposes the context.
            using (ApplicationDbContext context = ApplicationDbContext.GetInstance())
                return context.CatalogElement.Where(x => x.CatalogId == id).ToList();
        }

        #region To Remove Service

        /// <summary>
        /// Pobranie wszystkich katalogów.
        /// </summary>
        private static List<Catalog> GetTreeCatalog(DocumentType DocumentType)
        {
            Log.Trace("Pobieranie listy katalogów.");
            using (ApplicationDbContext context = ApplicationDbContext.GetInstance())
            {
                // Returns a flat list of the type's catalogs; the tree structure stays in each
                // ParentId.
                List<Catalog> catalog = context.Catalog.Where(x => x.Type == DocumentType).ToList();
                return catalog;
            }
        }

        /// <summary>
        /// Pobranie katalogów dla modułu.
        /// </summary>
        /// <param name="documentType">Typ dokumentu</param>
        internal static List<Catalog> GetCatlogsForModule(DocumentType documentType)
        {
            Log.Trace($"Pobieranie katalogów dla {documentType}.");
            return GetTreeCatalog(documentType);
        }

        /// <summary>
        /// Zapisanie katalogów dla przekazanego dokumentu.
        /// </summary>
        /// <param name="elementId">Identyfikator dokumentu.</param>
        /// <param name="catalogs">Lista katalogów.</param>
        /// <param name="documentType">Typ dokumentu.</param>
        internal static void Save(int elementId, List<Catalog> catalogs, DocumentType documentType)
        {
            Log.Trace($"Zapisywanie katalogów w module {documentType}.");
            using (ApplicationDbContext context = ApplicationDbContext.GetInstance())
            {
                foreach (var catalog in catalogs)
                {
                    // The existence check compares only CatalogId and ElementId, not Type. It
                    // loads the link table into memory on each pass. Existing links for catalogs
                    // not in the list are kept; this method only adds.
                    if (context.CatalogElement.ToList().Exists(x => x.CatalogId == catalog.Id && x.ElementId == elementId) == false)
                    {
                        CatalogElement element = new CatalogElement();
                        element.CatalogId = catalog.Id;
                        element.ElementId = elementId;
                        element.Type = documentType;
                        context.CatalogElement.Add(element);
                    }
                }
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Pobranie katalogów dla elementu.
        /// </summary>
        /// <param name="documentType">Typ dokumentu.</param>
        /// <param name="elementId">Identyfikator dokumentu.</param>
        public static ObservableCollection<Catalog> GetCatalogsForElement(DocumentType documentType, int elementId)
        {
            Log.Trace($"Pobieranie katalogów dla {documentType} ID = {elementId}.");
            using (ApplicationDbContext context = ApplicationDbContext.GetInstance())
            {
                // Example: the element is linked to catalogs 2 and 5 of this type. Both are marked
                // IsSet and are the only ones returned. Catalogs linked under a different document
                // type are left out.
                List<int> catalogsIds = context.CatalogElement.Where(x => x.ElementId == elementId && x.Type == documentType).Select(x => x.CatalogId).ToList();
                var allCatalogs = context.Catalog.Where(x => x.Type == documentType).ToList();
                foreach (var item in allCatalogs)
                {
                    if (catalogsIds.Contains(item.Id))
                        item.IsSet = true;
                }
                return new ObservableCollection<Catalog>(allCatalogs.Where(x => x.IsSet));
            }
        }

        /// <summary>
        /// Ustawienie relacji dla dokumentu i katalogu.
        /// </summary>
        /// <param name="documentType">Typ dokumentu.</param>
        /// <param name="catalogs">Lista katalogów.</param>
        /// <param name="elementId">Identyfikator dokumentu.</param>
        internal static void SetElementCatalogs(int elementId, List<Catalog> catalogs, DocumentType documentType)
        {
            Log.Trace($"Zapisywanie katalogów dla {documentType} ID = {elementId}.");
            using (ApplicationDbContext context = ApplicationDbContext.GetInstance())
            {
                // Replaces the element's links for this type: all of them are removed, then one is
                // added for each catalog with IsSet, and all of it is saved together. With no
                // catalog set, the element ends up in no catalog of this type.
                context.CatalogElement.RemoveRange(context.CatalogElement.Where(x => x.ElementId == elementId && x.Type == documentType).ToList());
                foreach (var catalog in catalogs.Where(x => x.IsSet))
                    context.CatalogElement.Add(new CatalogElement() { CatalogId = catalog.Id, ElementId = elementId, Type = documentType });
                context.SaveChanges();
            }
        }

        #endregion To Remove Service
    }
}
