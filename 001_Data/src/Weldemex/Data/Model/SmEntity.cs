/*
 * Shared base for the stored entities: identity, name, description, creation and modification
 * audit fields, and an Edit flag, all as bindable properties. The author names are not stored;
 * each is looked up by id through PermissionService on first read and cached per instance.
 */
using DevExpress.Mvvm.Native;
using Newtonsoft.Json;
using Weldemex.BI.Data.Service;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.BI.Data.Model
{
    public abstract class SmEntity : DevExpress.Mvvm.BindableBase
    {
        /// <summary>
        /// New entities start marked for editing.
        /// </summary>
        public SmEntity()
        {
            Edit = true;
        }

        /// <summary>
        /// JsonProperty fixes the JSON names of Id and Name, and Key makes Id the primary key.
        /// </summary>
        [Key, JsonProperty("Id")]
        public int Id
        {
            get { return GetProperty(() => Id); }
            set { SetProperty(() => Id, value); }
        }
        [Required, JsonProperty("Name")]
        public string Name
        {
            get { return GetProperty(() => Name); }
            set { SetProperty(() => Name, value); }
        }
        /// <summary>
        /// The internal setters on CreateDate and AuthorId let only code in this assembly set the
        /// creation date and author, so other assemblies can read them but not change them.
        /// </summary>
        [Required]
        public DateTime CreateDate
        {
            get { return GetProperty(() => CreateDate); }
            internal set { SetProperty(() => CreateDate, value); }
        }
        [Required]
        public string AuthorId
        {
            get { return GetProperty(() => AuthorId); }
            internal set { SetProperty(() => AuthorId, value); }
        }

        private string authorName;
        [NotMapped]
        public string AuthorName
        {
            // Looked up once and kept; a later change to AuthorId does not refresh it, while a
            // null result from the lookup is retried on the next read.
            get
            {
                if (authorName == null)
                    authorName = PermissionService.GetDisplayName(AuthorId);
                return authorName;
            }
        }


        [Required]
        public DateTime ModificationDate
        {
            get { return GetProperty(() => ModificationDate); }
            set { SetProperty(() => ModificationDate, value); }
        }
        [Required]
        public string ModificationAuthorId
        {
            get { return GetProperty(() => ModificationAuthorId); }
            set { SetProperty(() => ModificationAuthorId, value); }
        }
        private string modificationAuthorName;
        [NotMapped]
        public string ModificationAuthorName
        {
            // Same caching as AuthorName, keyed on ModificationAuthorId.
            get
            {
                if (modificationAuthorName == null)
                    modificationAuthorName = PermissionService.GetDisplayName(ModificationAuthorId);
                return modificationAuthorName;
            }
        }

        /// <summary>
        /// Пометить entity для редактирования.
        /// </summary>
        public bool Edit
        {
            get { return GetProperty(() => Edit); }
            set { SetProperty(() => Edit, value); }
        }
        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get { return GetProperty(() => Description); }
            set { SetProperty(() => Description, value); }
        }


    }
}
