/*
 * Holds one command per ribbon menu entry, so the ribbon can bind to them while an implementer
 * supplies the actions.
 */
using System.Windows;
using System.Windows.Input;

namespace Weldemex.BI.UserControls.Interfaces
{
    public interface IRibbonMenuCommands
    {
        /// <summary>
        /// Every property has a setter, so an implementer can assign or replace a command after
        /// construction.
        /// </summary>
        ICommand OpenPlaningCommand { get; set; }
        ICommand OpenAnalysisCommand { get; set; }
        ICommand OpenCalculationsCommand { get; set; }
        ICommand OpenStatementsCommand { get; set; }
        ICommand OpenNotificationCommand { get; set; }
        ICommand OpenUpdateModuleCommand { get; set; }
        ICommand OpenPermissionCommand { get; set; }
        ICommand OpenPrintSettingsCommand { get; set; }
        ICommand OpenHelpCommand { get; set; }
    }
}
