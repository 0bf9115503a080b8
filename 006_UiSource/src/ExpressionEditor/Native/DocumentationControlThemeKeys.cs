/*
 * Declares two markup extensions that resolve theme resource keys for the documentation control,
 * one for theme keys and one for template keys.
 */
using DevExpress.Xpf.Utils.Native.AssemblyInfo;
using DevExpress.Xpf.Utils.Themes;

namespace DevExpress.Xpf.ExpressionEditor.Themes
{
    public class DocumentationControlThemeKeyExtension : ThemeKeyExtensionBase<DocumentationControlThemeKeys>
    {
    }
    public class DocumentationControlTemplateKeysExtension : ThemeKeyExtensionBase<DocumentationControlTemplateKeys>
    {
    }
}
