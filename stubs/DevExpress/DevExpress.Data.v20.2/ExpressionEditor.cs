// Stand-in for DevExpress v20.2 (not served here): the non-WPF expression-editor, rich-edit and portable-input internals that
// the expression editor (006) calls. Compile-level: members do nothing or give default results; DelegateCommandFactory makes
// the working MVVM commands; the controller hands the expression to the rich edit.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Data.ExpressionEditor;
using DevExpress.DataAccess.Native.ExpressionEditor;
using DevExpress.Portable.Input;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Model;
using DevExpress.XtraRichEdit.Services;

namespace DevExpress.Data
{
    /// <summary>
    /// Mirrors the DevExpress expression-editor, rich-edit, portable-input and MVVM types that the
    /// expression editor compiles against. Nearly every member does nothing or returns a default
    /// value. The controller's Expression reads and writes the rich edit's Text, and
    /// DelegateCommandFactory returns DelegateCommand objects built from the delegates it is given.
    /// </summary>
    public interface IDataColumnInfo { }
}

namespace DevExpress.Data.Platform.Compatibility
{
    public static class DesktopBridge { public static void Install() { } }
}

namespace DevExpress.Data.Filtering.Helpers
{
    public enum FunctionCategory { DateTime, Math, String }

    public static class FunctionOperatorHelper
    {
        public class FunctionInfo
        {
            public FunctionCategory Category { get; set; }
            public string Function { get; set; }
            public string Description { get; set; }
            public int CursorOffset { get; set; }
        }

        /// <summary>
        /// Always yields an empty sequence here, whereas DevExpress returns descriptions of its
        /// built-in criteria functions.
        /// </summary>
        public static IEnumerable<FunctionInfo> GetAllFunctionInfo(IExpressionEditor editor) => Enumerable.Empty<FunctionInfo>();
    }
}

namespace DevExpress.Data.Controls.ExpressionEditor
{
    public enum ExpressionElementKind { Function, Number, QuotationString, BooleanLiterals, Parenthesis, Colon }
    public interface IExpressionEditorColorProvider { Color GetColorForElement(ExpressionElementKind elementKind); }

    public class ItemInfoBase
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
    }

    public class FunctionInfo : ItemInfoBase
    {
        public string FunctionCategory { get; set; }
        public string DisplayName { get; set; }
        public int CaretOffset { get; set; }
    }

    public class OperatorInfo : ItemInfoBase { }
    public class ConstantInfo : ItemInfoBase { }

    public class ColumnInfo : ItemInfoBase
    {
        public ColumnInfo(string category) { Category = category; }
        public string GetFullName() => Name;
    }

    public class ExpressionEditorOptionsBehavior { public bool CapitalizeFunctionNames { get; set; } }

    public class ExpressionEditorContext
    {
        public static bool UseRichDocumentation { get; set; }
        public IExpressionEditorColorProvider ColorProvider { get; set; }
        public ExpressionEditorOptionsBehavior OptionsBehavior { get; } = new ExpressionEditorOptionsBehavior();
        public List<ColumnInfo> Columns { get; } = new List<ColumnInfo>();
    }
}

namespace DevExpress.Data.ExpressionEditor
{
    public interface IExpressionEditor { string GetResourceString(string stringId); }
    public interface IAutoCompleteExpressionEditor { AutoCompleteExpressionEditorContextWrapper Context { get; } }
    public class AutoCompleteExpressionEditorContextWrapper { public AutoCompleteExpressionEditorContextWrapper(ExpressionEditorContext context) { } }

    public class ItemClickHelper
    {
        public static ItemClickHelper Instance(string category, IExpressionEditor editor) => new ItemClickHelper();
        public void FillItems() { }
        public object GetItems() => new object[0];
        public string GetDescription(string item) => null;
    }

    public static class UnboundExpressionConvertHelper
    {
        /// <summary>
        /// Both conversions return the expression unchanged in this stub, whereas in DevExpress
        /// they swap column captions and field names inside the expression.
        /// </summary>
        public static string ConvertToFields(IDataColumnInfo columnInfo, string expression) => expression;
        public static string ConvertToCaption(IDataColumnInfo columnInfo, string expression) => expression;
    }
}

namespace DevExpress.DataAccess.ExpressionEditor
{
    public static class ExpressionEditorContextHelper
    {
        /// <summary>
        /// Both overloads keep only the color provider and ignore the flags, constants, functions
        /// and operators, whereas DevExpress fills the context with them.
        /// </summary>
        public static ExpressionEditorContext CreateContext(bool includeAggregateFunctions, bool includeLikeOperator, IExpressionEditorColorProvider colorProvider)
            => new ExpressionEditorContext { ColorProvider = colorProvider };
        public static ExpressionEditorContext CreateContext(bool includeAggregateFunctions, bool includeLikeOperator, IEnumerable<ConstantInfo> constants,
            IEnumerable<FunctionInfo> functions, IEnumerable<OperatorInfo> operators, IExpressionEditorColorProvider colorProvider)
            => new ExpressionEditorContext { ColorProvider = colorProvider };
    }
}

namespace DevExpress.DataAccess.Native.ExpressionEditor
{
    public enum AutoCompleteItemKind { }

    public class AutoCompleteItem
    {
        public string Value { get; set; }
        public string Description { get; set; }
        public AutoCompleteItemKind ItemKind { get; set; }
    }

    public class AutoCompleteComparer : IComparer<AutoCompleteItem>
    {
        public AutoCompleteComparer(string searchString) { }
        public int Compare(AutoCompleteItem x, AutoCompleteItem y) => 0;
    }

    public interface IIntelliSenseRichEdit
    {
        int CaretPosition { get; set; }
        Document Document { get; }
        float DpiX { get; }
        float DpiY { get; }
        bool Focused { get; }
        DocumentModelAccessor Model { get; }
        string Text { get; set; }
        void BeginUpdate();
        void EndUpdate();
        RichEditBrushBase CreateBrush(Color color);
        bool Focus();
        Rectangle GetBoundsFromPosition(DocumentPosition caretPosition);
        Rectangle GetLayoutLogicalBoundsFromPosition(DocumentPosition position);
        DocumentPosition GetPositionFromPoint(PointF clientPoint);
        Point PointToScreen(Point clientPoint);
        void Invalidate();
    }

    public interface IAutoCompleteWindow
    {
        event EventHandler GotFocus;
        event EventHandler IntelliSenseListClick;
        bool IsShowing { get; }
        bool IsFocused { get; }
        string SelectedItem { get; }
        AutoCompleteItemKind SelectedItemKind { get; }
        int SelectedIndex { get; set; }
        int VisibleItemsCount { get; }
        void Show(Point screenPosition);
        void Hide();
        void MoveUp();
        void PageUp();
        void MoveDown();
        void PageDown();
        void ApplySearchString(string searchString);
        void SetItems(IEnumerable<AutoCompleteItem> items);
        void ScrollItemsList(int delta);
        void Dispose();
    }

    public interface IExpressionDocumentationControl
    {
        event EventHandler<IntelliElementSelectedEventArgs> ElementSelected;
        void Initialize(IEnumerable<FunctionInfo> functions, ILookup<string, ItemInfoBase> items);
        void SetSelectedItem(ItemInfoBase item);
    }

    public interface IToolTipProvider
    {
        void HideTooltip();
        void ShowTooltip(IEnumerable<KeyValuePair<string, string>> toolTipTexts, Point position);
    }

    public class IntelliElementSelectedEventArgs : EventArgs
    {
        public IntelliElementSelectedEventArgs(string element) { Element = element; }
        public string Element { get; }
    }

    public class CategoryNode
    {
        public int ID { get; set; }
        public int ParentID { get; set; }
        public string ParentCategory { get; set; }
        public string Category { get; set; }
        public string DisplayName { get; set; }
    }

    public static class DocumentationControlHelper
    {
        public static ILookup<string, ItemInfoBase> BuildItems(IEnumerable<FunctionInfo> functions, ILookup<string, ItemInfoBase> items) => items;
        public static IEnumerable<CategoryNode> BuildRootNodes(IEnumerable<FunctionInfo> functions, ILookup<string, ItemInfoBase> items) => Enumerable.Empty<CategoryNode>();
    }

    public class ExpressionValidatedEventArgs : EventArgs { public IList<ExpressionEditorController.ErrorInfo> Errors { get; set; } }

    public class ExpressionEditorController
    {
        public class ErrorInfo
        {
            public int Line { get; set; }
            public int Position { get; set; }
        }

        readonly IIntelliSenseRichEdit richEdit;
        public ExpressionEditorController(IIntelliSenseRichEdit richEdit, IAutoCompleteWindow autoComplete, IExpressionDocumentationControl documentationControl,
            IToolTipProvider toolTipProvider, ExpressionEditorContext context) { this.richEdit = richEdit; }

        public event EventHandler<ExpressionValidatedEventArgs> ExpressionValidated;
        public string Expression { get => richEdit.Text; set => richEdit.Text = value; }
        /// <summary>
        /// No parsing happens here, so Errors is always empty and ExpressionValidated is never
        /// raised, whereas the DevExpress controller validates the expression and reports its
        /// errors.
        /// </summary>
        public IEnumerable<ErrorInfo> Errors => Enumerable.Empty<ErrorInfo>();
        public void ApplySearch() { }
        public void OnMouseDown() { }
        public void OnLostFocus() { }
        public void OnSelectionChanged() { }
        public void OnIntelliSenseListDoubleClick() { }
        public void BeforePagePaint(object canvas) { }
        public void OnKeyDown(PortableKeyEventArgs e) { }
        public void OnKeyPress(PortableKeyPressEventArgs e) { }
        public void ReplaceTextUnderCaret(string text, bool moveCaret) { }
        public void SetPosition(int line, int position) { }
        public bool OnGetActiveObjectInfo(Point point, out object info, out IEnumerable<KeyValuePair<string, string>> toolTipTexts)
        {
            info = null;
            toolTipTexts = null;
            return false;
        }
    }

    public class ExpressionRichEditCommandFactoryService : IRichEditCommandFactoryService
    {
        public ExpressionRichEditCommandFactoryService(IIntelliSenseRichEdit control, IRichEditCommandFactoryService service, ExpressionEditorController controller) { }
    }

    public class ExpressionInnerRichEditControl : XtraRichEdit.Internal.InnerRichEditControl
    {
        public ExpressionInnerRichEditControl(object owner, float dpiX, float dpiY) : base(owner, dpiX, dpiY) { }
    }
}

namespace DevExpress.Portable
{
    public struct PortablePadding { public PortablePadding(int all) { } }
}

namespace DevExpress.Portable.Input
{
    [Flags]
    public enum PortableKeys { None = 0, Control = 0x20000 }

    public class PortableKeyEventArgs : EventArgs
    {
        public PortableKeyEventArgs(PortableKeys keyData) { KeyData = keyData; }
        public PortableKeys KeyData { get; }
        public bool Handled { get; set; }
    }

    public class PortableKeyPressEventArgs : EventArgs
    {
        public PortableKeyPressEventArgs(char keyChar) { KeyChar = keyChar; }
        public char KeyChar { get; }
        public bool Handled { get; set; }
    }
}

namespace DevExpress.XtraRichEdit
{
    public abstract class RichEditBrushBase { }
    public class BeforePagePaintEventArgs : EventArgs { public object Canvas { get; set; } }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    /// <summary>
    /// ToInt always gives 0 here, whereas DevExpress returns the position's character offset in the
    /// document.
    /// </summary>
    public class DocumentPosition { public int ToInt() => 0; }

    public class Document
    {
        public DocumentPosition CaretPosition { get; set; }
        /// <summary>
        /// Gives null here, whereas DevExpress returns a position at the given offset.
        /// </summary>
        public DocumentPosition CreatePosition(int start) => null;
    }
}

namespace DevExpress.XtraRichEdit.Model
{
    public class DocumentModelAccessor { }
}

namespace DevExpress.XtraRichEdit.Internal
{
    public class InnerRichEditControl { public InnerRichEditControl(object owner, float dpiX, float dpiY) { } }
    public class SimpleInnerRichEditControl : InnerRichEditControl { public SimpleInnerRichEditControl(object owner, float dpiX, float dpiY) : base(owner, dpiX, dpiY) { } }
}

namespace DevExpress.XtraRichEdit.Services
{
    public interface ISyntaxHighlightService { }
    public interface IRichEditCommandFactoryService { }
}

namespace DevExpress.XtraRichEdit.Commands
{
    // The namespace is imported (006 ExpressionEditorControl); no type of it is used.
    internal static class NamespaceAnchor { }
}

namespace DevExpress.Mvvm
{
    public enum MessageButton { OK }
    public enum MessageIcon { Warning }
    public interface IMessageBoxService { void ShowMessage(string messageBoxText, string caption, MessageButton button, MessageIcon icon); }
}

namespace DevExpress.Mvvm.Native
{
    public static class DelegateCommandFactory
    {
        public static DelegateCommand Create(Action execute, Func<bool> canExecute = null) => new DelegateCommand(execute, canExecute);
        public static DelegateCommand<T> Create<T>(Action<T> execute, Func<T, bool> canExecute = null) => new DelegateCommand<T>(execute, canExecute);
    }
}

namespace DevExpress.Mvvm.POCO
{
    public static class POCOViewModelExtensions
    {
        /// <summary>
        /// Always returns null here, so no service is ever found, whereas DevExpress looks the
        /// service up in the POCO view model's service container.
        /// </summary>
        public static T GetService<T>(this object viewModel) where T : class => null;
    }
}
