/*
 * Bindable user profile whose properties raise change notification through GetValue and SetValue.
 * The file also holds two plain entities: an avatar file keyed by the owning user's id, and a menu
 * entry that points one user at an element of a given DocumentType.
 */
using System.ComponentModel.DataAnnotations;
using DevExpress.Mvvm;

namespace Weldemex.BI.Data.Model {
    public class User : BindableBase {
        /// <summary>
        /// String identity key limited to 450 characters, the same limit as DataSourceUser.UserId.
        /// </summary>
        [MaxLength(450)]
        public string Id { 
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string FirstName {
            get => GetValue<string>();
            set => SetValue(value);
        }
        
        public string LastName {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string UserName {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string DisplayName {
            get => GetValue<string>();
            set => SetValue(value);
        }

        /// <summary>
        /// Flag that marks the user as deleted while the object itself stays in place.
        /// </summary>
        public bool IsDeleted {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public string Email {
            get => GetValue<string>();
            set => SetValue(value);
        }
    }

    public class Avatar {
        public string AppUserId { get; set; }
        public byte[] File { get; set; }
    }

    /// <summary>
    /// Each row places one element, given by ElementId and Type, in one user's menu.
    /// </summary>
    public class UserMenuElement {
        [Key]
        public int Id { get; set; }
        public string UserId { get; set; }
        public int ElementId { get; set; }
        public DocumentType Type { get; set; }
    }
}
