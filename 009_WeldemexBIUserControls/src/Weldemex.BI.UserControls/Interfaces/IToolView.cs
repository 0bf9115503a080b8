namespace Weldemex.BI.UserControls.Interfaces
{
    /// <summary>
    /// Interfejs implementowany przez formy aplikacji
    /// Dzięki temu każda aplikacjat będzie miała dostęp do metody ShowError
    /// </summary>
    public interface IToolView
    {
        /// <summary>
        /// GroupTreeUC implements all three of these members by throwing NotSupportedException.
        /// </summary>
        void ShowError(string error);
        void ShowInfo(string info);
        bool ShowQuestion(string question);
    }
}
