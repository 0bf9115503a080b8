// Stand-in for DevExpress WPF v20.2 (not served here): the rich edit, list box editor, MVVM UI services and editor internals
// that the expression editor (006) calls. Compile-level: members do nothing or give default results; the rich edit is a plain
// text box; DependencyPropertyRegistrator registers the dependency properties and default style keys, so the controls work.
using System;
using System.Collections;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Data;
using DevExpress.Data.ExpressionEditor;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Portable;
using DevExpress.Xpf.Editors.Internal;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Internal;
using DevExpress.XtraRichEdit.Model;

namespace DevExpress.Xpf.RichEdit
{
    public class RichEditView { public bool AdjustColorsToSkins { get; set; } }
    public class SimpleView : RichEditView { public PortablePadding Padding { get; set; } }
    public class RichEditViewRepository { public SimpleView SimpleView { get; } = new SimpleView(); }
    public class RichEditBrush : RichEditBrushBase { public RichEditBrush(Color color) { } }
    public class PopupMenuShowingEventArgs : RoutedEventArgs { public ContextMenu Menu { get; set; } }

    public class RichEditControl : TextBox
    {
        /// <summary>
        /// Document and Model are never set, so they stay null here, while the DevExpress rich edit
        /// supplies a document.
        /// </summary>
        public Document Document { get; }
        public DocumentModelAccessor Model { get; }
        public float DpiX { get; }
        public float DpiY { get; }
        public UIElement Surface => this;
        public Brush AutoBackground { get; set; }
        public RichEditViewRepository Views { get; } = new RichEditViewRepository();
        public RichEditView ActiveView => Views.SimpleView;
        protected virtual void OnActiveViewChanged(object sender, EventArgs e) { }
        protected virtual InnerRichEditControl CreateInnerControl() => null;
        protected virtual void ClosePopups() { }
        /// <summary>
        /// Position lookups give an empty rectangle or null, GetService gives default and
        /// PointToScreen returns the point unchanged; the DevExpress control computes these from
        /// its layout and services.
        /// </summary>
        public System.Drawing.Rectangle GetBoundsFromPosition(DocumentPosition position) => default;
        public System.Drawing.Rectangle GetLayoutLogicalBoundsFromPosition(DocumentPosition position) => default;
        public DocumentPosition GetPositionFromPoint(System.Drawing.PointF clientPoint) => null;
        public System.Drawing.Point PointToScreen(System.Drawing.Point clientPoint) => clientPoint;
        public T GetService<T>() => default;
        public void AddService(Type serviceType, object serviceInstance) { }
        public void RemoveService(Type serviceType) { }
        public void Refresh() { }
        public void FocusKeyCodeTextBox() { }
    }
}

namespace DevExpress.Xpf.RichEdit.Localization
{
    public enum RichEditControlStringId { ExpressionEditorCnfirmCancelMessage }
    /// <summary>
    /// Returns the enum member's name, not the localized text DevExpress returns; EditorLocalizer
    /// below does the same.
    /// </summary>
    public static class XpfRichEditLocalizer { public static string GetString(RichEditControlStringId id) => id.ToString(); }
}

namespace DevExpress.Xpf.Editors
{
    public enum EditorStringId { ExpressionEditorContainsErrorsQuestion }
    public static class EditorLocalizer { public static string GetString(EditorStringId id) => id.ToString(); }
    public class ListBoxEditItem : ListBoxItem { }

    public class ListBoxEdit : ListBox, ISelectorEdit
    {
        public object EditValue { get => SelectedItem; set => SelectedItem = value; }
        public string DisplayMember { get => DisplayMemberPath; set => DisplayMemberPath = value; }
        /// <summary>
        /// FilterCriteria is stored but never applied to the items here, unlike DevExpress
        /// ListBoxEdit, which filters by it.
        /// </summary>
        public CriteriaOperator FilterCriteria { get; set; }
        IEnumerable ISelectorEdit.GetPopupContentItemsSource() => null;
    }
}

namespace DevExpress.Xpf.Editors.Internal
{
    public interface ISelectorEdit { IEnumerable GetPopupContentItemsSource(); }
}

namespace DevExpress.Xpf.Editors.Helpers
{
    public static class ModifierKeysHelper { public static ModifierKeys GetKeyboardModifiers() => Keyboard.Modifiers; }
}

namespace DevExpress.Xpf.Editors.ExpressionEditor
{
    public class ExpressionEditorControl : Control, IExpressionEditor
    {
        string IExpressionEditor.GetResourceString(string stringId) => null;
        public string Expression { get; set; }
    }
}

namespace DevExpress.Xpf.Editors.ExpressionEditor.Native
{
    public interface ISupportExpressionString
    {
        string GetExpressionString(IDataColumnInfo columnInfo);
        void SetExpressionString(IDataColumnInfo columnInfo, string value);
    }
}

namespace DevExpress.Xpf.Utils
{
    // The namespace is imported (006 AutoCompleteNavigationService); no type of it is used.
    internal static class NamespaceAnchor { }
}

namespace DevExpress.Mvvm.UI
{
    public abstract class ServiceBase : Behavior { }
    public class CurrentWindowService : ServiceBase { public Window ActualWindow { get; set; } }
}

namespace DevExpress.Mvvm.UI.Native
{
    public class DependencyPropertyRegistrator<T> where T : DependencyObject
    {
        public static DependencyPropertyRegistrator<T> New() => new DependencyPropertyRegistrator<T>();
        static string Name<TProperty>(Expression<Func<T, TProperty>> property) => ((MemberExpression)property.Body).Member.Name;

        public DependencyPropertyRegistrator<T> Register<TProperty>(string name, out DependencyProperty property, TProperty defaultValue,
            Action<T> changed = null, FrameworkPropertyMetadataOptions options = FrameworkPropertyMetadataOptions.None)
        {
            property = DependencyProperty.Register(name, typeof(TProperty), typeof(T),
                new FrameworkPropertyMetadata(defaultValue, options, changed == null ? null : (d, e) => changed((T)d)));
            return this;
        }
        public DependencyPropertyRegistrator<T> Register<TProperty>(Expression<Func<T, TProperty>> property, out DependencyProperty dependencyProperty,
            TProperty defaultValue, Action<T> changed = null, FrameworkPropertyMetadataOptions options = FrameworkPropertyMetadataOptions.None)
            => Register(Name(property), out dependencyProperty, defaultValue, changed, options);
        public DependencyPropertyRegistrator<T> Register<TProperty>(Expression<Func<T, TProperty>> property, out DependencyProperty dependencyProperty,
            TProperty defaultValue, FrameworkPropertyMetadataOptions options) => Register(Name(property), out dependencyProperty, defaultValue, null, options);

        public DependencyPropertyRegistrator<T> Register<TProperty>(Expression<Func<T, TProperty>> property, out DependencyProperty dependencyProperty,
            TProperty defaultValue, Action<T, DependencyPropertyChangedEventArgs> changed)
        {
            dependencyProperty = DependencyProperty.Register(Name(property), typeof(TProperty), typeof(T),
                new FrameworkPropertyMetadata(defaultValue, (d, e) => changed((T)d, e)));
            return this;
        }

        public DependencyPropertyRegistrator<T> RegisterReadOnly<TProperty>(string name, out DependencyPropertyKey key, out DependencyProperty property, TProperty defaultValue)
        {
            key = DependencyProperty.RegisterReadOnly(name, typeof(TProperty), typeof(T), new FrameworkPropertyMetadata(defaultValue));
            property = key.DependencyProperty;
            return this;
        }
        public DependencyPropertyRegistrator<T> RegisterReadOnly<TProperty>(Expression<Func<T, TProperty>> property, out DependencyPropertyKey key,
            out DependencyProperty dependencyProperty, TProperty defaultValue) => RegisterReadOnly(Name(property), out key, out dependencyProperty, defaultValue);

        // "GetEditor" registers the attached property "Editor".
        public DependencyPropertyRegistrator<T> RegisterAttachedReadOnly<TTarget, TProperty>(string getMethodName, out DependencyPropertyKey key,
            out DependencyProperty property, TProperty defaultValue, FrameworkPropertyMetadataOptions options)
        {
            key = DependencyProperty.RegisterAttachedReadOnly(getMethodName.Substring(3), typeof(TProperty), typeof(T), new FrameworkPropertyMetadata(defaultValue, options));
            property = key.DependencyProperty;
            return this;
        }
        public DependencyPropertyRegistrator<T> RegisterAttachedReadOnly<TProperty>(string getMethodName, out DependencyPropertyKey key,
            out DependencyProperty property, TProperty defaultValue, FrameworkPropertyMetadataOptions options)
            => RegisterAttachedReadOnly<DependencyObject, TProperty>(getMethodName, out key, out property, defaultValue, options);

        public DependencyPropertyRegistrator<T> OverrideDefaultStyleKey()
        {
            StyleKey.Property.OverrideMetadata(typeof(T), new FrameworkPropertyMetadata(typeof(T)));
            return this;
        }
        sealed class StyleKey : FrameworkElement { internal static readonly DependencyProperty Property = DefaultStyleKeyProperty; }
    }

    public static class ServiceTemplatePropertyRegistrator
    {
        // Registers the service's template property; the accessor finds no service and does nothing.
        public static DependencyPropertyRegistrator<T> RegisterServiceTemplateProperty<T, TService>(DependencyPropertyRegistrator<T> registrator, string name,
            out DependencyProperty property, out Action<T, Action<TService>> accessor) where T : DependencyObject
        {
            accessor = (owner, action) => { };
            return registrator.Register(name, out property, (DataTemplate)null);
        }
    }
}
