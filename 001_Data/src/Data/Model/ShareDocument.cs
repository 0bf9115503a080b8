/*
 * Bindable sharing entry with a name and two linked permission flags: Edit implies Preview, and
 * clearing Preview clears Edit.
 */
using System.ComponentModel.DataAnnotations.Schema;

using DevExpress.Xpf.DataAccess.EFExtensionsCore.Utils;
using DevExpress.Xpo;
using DevExpress.Mvvm;


namespace Weldemex.BI.Data.Model
{   
    public class ShareDocument : BindableBase
    {
        public bool Edit
        {
            get { return GetProperty(() => Edit); }
            set
            {
                SetProperty(() => Edit, value);
                // Setting Edit to true forces Preview to true; for example, Edit=true while
                // Preview=false leaves both true.
                if (value && !Preview)
                    Preview = true;
            }
        }
        public bool Preview
        {
            get { return GetProperty(() => Preview); }
            set
            {
                SetProperty(() => Preview, value);
                // Clearing Preview clears Edit. The two setters cannot loop, because each assigns
                // the other flag only while that flag is still inconsistent.
                if (!value && Edit)
                    Edit = false;
            }
        }

        public string Name
        {
                get { return GetProperty(() => Name); }
                set { SetProperty(() => Name, value); }
        }

    }

}
