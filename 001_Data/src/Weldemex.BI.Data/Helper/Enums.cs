using System.ComponentModel.DataAnnotations;

namespace Weldemex.BI.Data.Helper {

    /// <summary>
    /// The aliases below reuse these two implicit values 0 and 1, so parsing an alias gives the
    /// same member. A new member inserted above would shift the values.
    /// </summary>
    public enum FormatMeasure {
        [Display(Name = "Domyślny")]
        Domyslny,

        [Display(Name = "Tysięczny")]
        Tysieczny,

        // nazwy używane w module analiz
        ShowZeros = Domyslny,
        ShowInThousands = Tysieczny,
        Thousands = Tysieczny,
        Tysiące = Tysieczny,
    }

    /// <summary>
    /// Codes in database - should be not changed
    /// </summary>
    public enum SymbolType {
        /// <summary>
        /// These explicit numbers are the stored codes. VDashboard and ADashboard reuse 5 and 6, so
        /// they are not separate permissions.
        /// </summary>
        AD_ADMIN = 0, //uprawnienia administratora
        AN_PODGLAD = 1, //dostęp do określonych w pzs analiz
        AN_EDYCJA = 2, 
        AR_PODGLAD = 3, //dostęp do wszystkich analiz w określonym dziale
        AR_EDYCJA = 4,
        DA_PODGLAD = 5, //dostęp do wszystkich analiz w określonym rodzaju dokumentu 
        DA_EDYCJA = 6,
        PO_PODGLAD = 7, //dostęp do określonych w pzs powiadomień
        PO_EDYCJA = 8,
        RA_PODGLAD = 9, //dostęp do wszystkich powiadomień w określonym dziale
        RA_EDYCJA = 10,
        ZD_DEFINICJA = 11, //uprawnienia do modułu definicji

        // nazwy używane w menu (dashboardy)
        VDashboard = DA_PODGLAD,
        ADashboard = DA_EDYCJA,
    }
}
