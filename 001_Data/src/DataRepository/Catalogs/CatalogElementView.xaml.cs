/*
 * Dialog for choosing which catalogs an element of a given document type belongs to. The view
 * model is filled with the catalogs for that element, and the user ticks entries. OK requires at
 * least one ticked catalog and writes the selection through CatalogService. It closes with a true
 * dialog result only when that write succeeded. A failed save is logged and reported to the user,
 * and the window stays open.
 */
using DevExpress.Data;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Data.ViewModel;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Weldemex.BI.Data.View
{
    public partial class CatalogElementView : DXWindow
    {
        private CatalogElementViewModel model;
        private DocumentType moduleType;
        private int elementId;
        /// <summary>
        /// Set by Edit and read by BtnOk_Click to decide whether the window may close.
        /// </summary>
        private bool saved;

        public CatalogElementView(DocumentType moduleType, int elementId, string elementName)
        {
            InitializeComponent();

            BtnCancel.Visibility = Visibility.Visible;

            model = new CatalogElementViewModel(moduleType, CatalogService.GetCatalogsForElement(moduleType, elementId));
            DataContext = model;
            // Gives the view model a way to close the window, unless it already has a close
            // action.
            if (model != null && model.CloseAction == null) model.CloseAction = OnClose;
            TxtElementName.Text = elementName;
            this.elementId = elementId;
            this.moduleType = moduleType;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // Only catalogs with IsSet are sent. For example, if three of ten are ticked, just
            // those three are saved.
            var catalogs = model.Catalogs.Where(x => x.IsSet).ToList();
            if (catalogs.Count == 0)
                InfoView.Show("Proszę wybrać przynajmniej jeden katalog.");
            else
            {
                Edit(catalogs);
                if (!saved)
                    return;

                DialogResult = true;
                Close();
            }
        }

        void Edit(List<Catalog> catalogs)
        {
            try
            {
                // Reset first, so that an exception from SetElementCatalogs leaves it false and
                // keeps the dialog open.
                saved = false;
                CatalogService.SetElementCatalogs(elementId, catalogs, moduleType);
                saved = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                InfoView.Show("Nie udało się zapisać katalogów.");
            }
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
