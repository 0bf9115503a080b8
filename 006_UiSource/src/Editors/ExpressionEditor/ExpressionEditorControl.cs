/*
 * Hosts an IntelliSense rich-text editor for typing expressions and ties the template's rich edit,
 * error list, autocomplete list and documentation panel to one ExpressionEditorController. The
 * controller is built only once both the template part and Context exist: OnContextChanged runs on
 * property change and again on Loaded. It then registers the controller as the rich edit's
 * syntax-highlight service and wraps it into the command factory service. Template events reach
 * the control through the ICommand properties, which forward to the controller when one exists.
 * EditValue is pushed into the controller, and the typed text flows back on save, when a dialog
 * closes with a true result, or through an intermediate value when no window was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.ExpressionEditor.Native;
using DevExpress.DataAccess.Native.ExpressionEditor;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Services;
using DevExpress.Data.ExpressionEditor;
using DevExpress.Xpf.RichEdit;
using DevExpress.Xpf.RichEdit.Localization;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Mvvm.Native;
using DevExpress.Data.Controls.ExpressionEditor;
using System.Windows.Threading;
using System.Drawing;
using DevExpress.Mvvm;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.Portable.Input;
using DevExpress.Xpf.Editors;
using DevExpress.Data;
using DevExpress.Xpf.Editors.ExpressionEditor;
using Control = System.Windows.Controls.Control;

namespace DevExpress.Xpf.ExpressionEditor {
    /// <summary>
    /// OnApplyTemplate casts this part straight to IntelliSenseRichEdit, so a template element of
    /// another type under this name throws there.
    /// </summary>
    [TemplatePart(Name = PART_IntelliSenseRichEdit, Type = typeof(IntelliSenseRichEdit))]
    public class ExpressionEditorControl : Control, IAutoCompleteExpressionEditor, Xpf.Editors.ExpressionEditor.Native.ISupportExpressionString {
        private const string PART_IntelliSenseRichEdit = "PART_IntelliSenseRichEdit";
        public static readonly DependencyProperty ErrorsProperty;
        static readonly DependencyPropertyKey ErrorsPropertyKey;
        public static readonly DependencyProperty ContextProperty;
        public static readonly DependencyProperty EditValueProperty;
        public static readonly DependencyProperty DocumentationControlTemplateProperty;
        public static readonly DependencyProperty EditorProperty;
        static readonly DependencyPropertyKey EditorPropertyKey;
        /// <summary>
        /// Filled in by the static constructor's registration together with
        /// MessageBoxServiceTemplateProperty; DoWithMessageBoxService calls it with this control.
        /// </summary>
        static readonly Action<ExpressionEditorControl, Action<IMessageBoxService>> MessageBoxServiceAccessor;
        public static readonly DependencyProperty MessageBoxServiceTemplateProperty;
        readonly AutoCompleteListViewModel autoCompleteListViewModel;
        readonly ICommand saveCommand;
        readonly ICommand onContentChangedCommand;
        readonly ICommand onPreviewKeyDownCommand;
        readonly ICommand onPreviewTextInputCommand;
        readonly ICommand onMouseDownCommand;
        readonly ICommand onLostFocusCommand;
        readonly ICommand onSelectionChangedCommand;
        readonly ICommand onPopupMenuShowingCommand;
        readonly ICommand onBeforePagePaintCommand;
        readonly ICommand onMouseMoveCommand;
        readonly ICommand onErrorsPreviewMouseLeftButtonDown;
        protected DocumentationControl documentationControl;
        /// <summary>
        /// Null until OnContextChanged runs with the template's rich edit present, which is why
        /// almost every handler checks it first.
        /// </summary>
        ExpressionEditorController controller;
        /// <summary>
        /// Set in InitializeClosingEvent to true when no window was found while the template was
        /// applied; no closing handler then commits the text, so GetExpressionString falls back to
        /// intermediateEditValue.
        /// </summary>
        bool useIntremediateEditValue;
        /// <summary>
        /// Holds the rich-edit text from the last validation that reported no errors, recorded only
        /// while useIntremediateEditValue is true.
        /// </summary>
        string intermediateEditValue;
        internal IntelliSenseRichEdit richEdit;
        ListBoxEdit errors;

        /// <summary>
        /// EditValue binds two-way by default and calls OnEditValueChanged, and Context calls
        /// OnContextChanged. The read-only Editor property inherits down the tree, so template
        /// elements can reach this control through GetEditor. Errors is read-only and written only
        /// through its key.
        /// </summary>
        static ExpressionEditorControl() {
            ServiceTemplatePropertyRegistrator.RegisterServiceTemplateProperty<ExpressionEditorControl, IMessageBoxService>(
                DependencyPropertyRegistrator<ExpressionEditorControl>.New()
                    .Register(
                        "EditValue", out EditValueProperty, (string)null,
                        d => { d.OnEditValueChanged(); }, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
                    )
                    .Register(
                        "Context", out ContextProperty, (ExpressionEditorContext)null,
                        d => { d.OnContextChanged(); }
                    )
                    .Register(
                        "DocumentationControlTemplate", out DocumentationControlTemplateProperty, (DataTemplate)null
                    )
                    .RegisterAttachedReadOnly(
                        "GetEditor", out EditorPropertyKey, out EditorProperty, (ExpressionEditorControl)null,
                        FrameworkPropertyMetadataOptions.Inherits
                    )
                    .RegisterReadOnly(
                        "Errors",
                        out ErrorsPropertyKey, out ErrorsProperty,
                        (IEnumerable<ExpressionEditorController.ErrorInfo>)null
                    ),
                "MessageBoxServiceTemplate", out MessageBoxServiceTemplateProperty,
                out MessageBoxServiceAccessor
            ).OverrideDefaultStyleKey();
        }

        public ExpressionEditorControl() {
            // Setting the inherited attached property on the control itself lets every element in
            // its tree resolve GetEditor to this instance.
            SetEditor(this, this);
            // Errors starts as an empty list, so CanSaveExpression allows saving before the first
            // validation runs.
            SetValue(ErrorsPropertyKey, new List<ExpressionEditorController.ErrorInfo>());
            autoCompleteListViewModel = AutoCompleteListViewModel.Create();
            ((IAutoCompleteWindow)autoCompleteListViewModel).GotFocus += (s, ea) => { ((IIntelliSenseRichEdit)richEdit).Focus(); };
            // The template and Context may not be ready when properties are first set, so Loaded
            // repeats the controller setup and the EditValue push.
            Loaded += OnExpressionEditorControlLoaded;
            // SetCurrentValue writes the rich-edit text without replacing a binding on EditValue;
            // CanSaveExpression enables the command only while there are no errors.
            saveCommand = DelegateCommandFactory.Create(
                () => { this.SetCurrentValue(EditValueProperty, richEdit.Text); },
                CanSaveExpression
            );
            onContentChangedCommand = DelegateCommandFactory.Create(
                () => {
                    if(controller != null) {
                        controller.Do(x => x.ApplySearch());
                    }
                }
            );
            onPreviewKeyDownCommand = DelegateCommandFactory.Create(
                new Action<KeyEventArgs>(OnPreviewRichEditKeyDown)
            );
            onPreviewTextInputCommand = DelegateCommandFactory.Create(
                new Action<TextCompositionEventArgs>(OnPreviewRichEditTextInput)
            );
            onMouseDownCommand = DelegateCommandFactory.Create(
                () => {
                    if(controller != null)
                        controller.OnMouseDown();
                }
            );
            onLostFocusCommand = DelegateCommandFactory.Create(
                () => {
                    if(controller != null)
                        controller.OnLostFocus();
                }
            );
            onSelectionChangedCommand = DelegateCommandFactory.Create(
                () => {
                    if(controller != null) {
                        controller.OnSelectionChanged();
                    }
                    // The rich edit is refreshed even when no controller exists yet.
                    richEdit.Refresh();
                }
            );
            // Every popup menu the rich edit builds is emptied before it shows.
            onPopupMenuShowingCommand = DelegateCommandFactory.Create<PopupMenuShowingEventArgs>(
                x => { x.Menu.Items.Clear(); }
            );
            // Page painting is handed to the controller with the page canvas, so it can draw over
            // the text.
            onBeforePagePaintCommand = DelegateCommandFactory.Create<BeforePagePaintEventArgs>(
                x => {
                    if(controller != null)
                        controller.Do(y => { y.BeforePagePaint(x.Canvas); });
                }
            );
            onMouseMoveCommand = DelegateCommandFactory.Create<MouseEventArgs>(OnRichEditMouseMove);
            onErrorsPreviewMouseLeftButtonDown = DelegateCommandFactory.Create<MouseButtonEventArgs>(
                OnErrorsMouseLeftButtonDown
            );
        }

        public ICommand SaveCommand { get { return saveCommand; } }
        public ICommand OnContentChangedCommand { get { return onContentChangedCommand; } }
        public ICommand OnPreviewKeyDownCommand { get { return onPreviewKeyDownCommand; } }
        public ICommand OnPreviewTextInputCommand { get { return onPreviewTextInputCommand; } }
        public ICommand OnMouseDownCommand { get { return onMouseDownCommand; } }
        public ICommand OnLostFocusCommand { get { return onLostFocusCommand; } }
        public ICommand OnSelectionChangedCommand { get { return onSelectionChangedCommand; } }
        public ICommand OnPopupMenuShowingCommand { get { return onPopupMenuShowingCommand; } }
        public ICommand OnBeforePagePaintCommand { get { return onBeforePagePaintCommand; } }
        public ICommand OnMouseMoveCommand { get { return onMouseMoveCommand; } }
        public ICommand OnErrorsPreviewMouseLeftButtonDown { get { return onErrorsPreviewMouseLeftButtonDown; } }

        public static ExpressionEditorControl GetEditor(DependencyObject d) {
            return (ExpressionEditorControl)d.GetValue(EditorProperty);
        }

        static void SetEditor(DependencyObject d, ExpressionEditorControl value) {
            d.SetValue(EditorPropertyKey, value);
        }

        public AutoCompleteListViewModel AutoCompleteListViewModel { get { return autoCompleteListViewModel; } }

        public IEnumerable<ExpressionEditorController.ErrorInfo> Errors {
            get { return (IEnumerable<ExpressionEditorController.ErrorInfo>)GetValue(ErrorsProperty); }
            private set { SetValue(ErrorsPropertyKey, value); }
        }

        public string EditValue {
            get { return (string)GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public ExpressionEditorContext Context {
            get { return (ExpressionEditorContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        public DataTemplate DocumentationControlTemplate {
            get { return (DataTemplate)GetValue(DocumentationControlTemplateProperty); }
            set { SetValue(DocumentationControlTemplateProperty, value); }
        }

        /// <summary>
        /// Runs the action with the message box service described by MessageBoxServiceTemplate.
        /// </summary>
        protected void DoWithMessageBoxService(Action<IMessageBoxService> action) {
            MessageBoxServiceAccessor(this, action);
        }

        public DataTemplate MessageBoxServiceTemplate {
            get { return (DataTemplate)GetValue(MessageBoxServiceTemplateProperty); }
            set { SetValue(MessageBoxServiceTemplateProperty, value); }
        }

        /// <summary>
        /// The stored control is passed only to controllers created afterwards, so it must be
        /// attached before OnContextChanged builds the controller. Each call adds another
        /// ElementSelected subscription.
        /// </summary>
        public virtual void AttachDocumentationControl(DocumentationControl documentationControl) {
            this.documentationControl = documentationControl;
            ((IExpressionDocumentationControl)documentationControl).Do(x => {
                x.ElementSelected += OnDocumentationControlElementSelected;
            });
        }

        /// <summary>
        /// A null or empty error sequence allows saving; any error blocks both SaveCommand and the
        /// commit on dialog close.
        /// </summary>
        protected virtual bool CanSaveExpression() {
            return Errors == null || !Errors.Any();
        }

        /// <summary>
        /// A null EditValue leaves the controller's expression untouched. Without a controller the
        /// value waits until Loaded calls this again.
        /// </summary>
        void OnEditValueChanged() {
            if(EditValue != null && controller != null) {
                controller.Expression = EditValue;
            }
        }

        /// <summary>
        /// Escape while the autocomplete list is showing only hides the list and swallows the key.
        /// Any other key becomes a virtual-key code cast to PortableKeys, with the Control flag
        /// added when Ctrl is held, so Ctrl+Space reaches the controller as Space plus Control.
        /// Only Control is carried over, not Shift or Alt.
        /// </summary>
        void OnPreviewRichEditKeyDown(KeyEventArgs e) {
            if(e.Key == Key.Escape && ((IAutoCompleteWindow)autoCompleteListViewModel).IsShowing) {
                ((IAutoCompleteWindow)autoCompleteListViewModel).Hide();
                e.Handled = true;
                return;
            }
            PortableKeys key = (PortableKeys)KeyInterop.VirtualKeyFromKey(e.Key);
            bool controlPressed = (Xpf.Editors.Helpers.ModifierKeysHelper.GetKeyboardModifiers() & ModifierKeys.Control) != 0;
            if (controlPressed) key |= PortableKeys.Control;
            PortableKeyEventArgs args = new PortableKeyEventArgs(key);
            if(controller != null) controller.OnKeyDown(args);
            // Whether WPF goes on to process the key is decided by the controller through
            // args.Handled.
            e.Handled = args.Handled;
        }

        /// <summary>
        /// Only single-character input reaches the controller; empty text and multi-character
        /// compositions pass through unhandled.
        /// </summary>
        void OnPreviewRichEditTextInput(TextCompositionEventArgs e) {
            if(string.IsNullOrEmpty(e.Text) || e.Text.Length != 1)
                return;
            var args = new PortableKeyPressEventArgs(e.Text[0]);
            if(controller != null) controller.OnKeyPress(args);
            e.Handled = args.Handled;
        }

        /// <summary>
        /// BeginInvoke defers the focus change and text replacement until the documentation control
        /// has finished handling its own selection event.
        /// </summary>
        protected void OnDocumentationControlElementSelected(object sender, IntelliElementSelectedEventArgs e) {
            Dispatcher.BeginInvoke(
                new Action(() => {
                ((IIntelliSenseRichEdit)richEdit).Focus();
                if(controller != null)
                    controller.ReplaceTextUnderCaret(e.Element, true);
            })
            );
        }

        /// <summary>
        /// Subscribed only in OnContextChanged after the controller is assigned, so controller is
        /// set whenever this runs.
        /// </summary>
        void OnIntelliSenseListClick(object sender, EventArgs e) {
            controller.OnIntelliSenseListDoubleClick();
        }

        /// <summary>
        /// A null Context is replaced with a default one; that assignment raises this method again
        /// through the property callback before this call continues.
        /// </summary>
        void OnContextChanged() {
            if(Context == null) {
                Context = ExpressionEditorContextHelper.GetContext(
                    false, true, false
                );
            }
            // The colour provider gets a back-reference to this editor.
            if (Context.ColorProvider is ExpressionEditorColorProvider)
                (Context.ColorProvider as ExpressionEditorColorProvider).ActualExpressionEditor = this;
            // Without the template part nothing can be wired yet; Loaded calls this again after
            // the template is applied.
            if(richEdit == null || autoCompleteListViewModel == null)
                return;
            controller = CreateExpressionEditorController(
                richEdit, autoCompleteListViewModel,
                documentationControl, 
                new ExpressionEditorToolTipProvider(richEdit),
                Context
            );
            // Each validation stores a fresh list copy, so Errors changes instance and bindings
            // such as the error list and SaveCommand see the new state.
            controller.ExpressionValidated += (s, e) => {
                this.SetValue(ErrorsPropertyKey, controller.Errors.ToList());
                if (this.useIntremediateEditValue && (e.Errors == null || e.Errors.Count == 0)) 
                    this.intermediateEditValue = this.richEdit.Text;
            };
            ((IAutoCompleteWindow)autoCompleteListViewModel).IntelliSenseListClick -= OnIntelliSenseListClick;
            ((IAutoCompleteWindow)autoCompleteListViewModel).IntelliSenseListClick += OnIntelliSenseListClick;
            // Any existing highlighter is removed, so the controller becomes the one that colours
            // the text.
            if(richEdit.GetService<ISyntaxHighlightService>() != null) {
                richEdit.RemoveService(typeof(ISyntaxHighlightService));
            }
            richEdit.AddService(typeof(ISyntaxHighlightService), controller);
            // The new factory is built around the currently registered one and the controller.
            // Each context change wraps whatever is registered at that moment, so repeated changes
            // nest the wrappers.
            ExpressionRichEditCommandFactoryService factoryService =
                new ExpressionRichEditCommandFactoryService(richEdit,
                    richEdit.GetService<IRichEditCommandFactoryService>(), controller);
            richEdit.RemoveService(typeof(IRichEditCommandFactoryService));
            richEdit.AddService(typeof(IRichEditCommandFactoryService), factoryService);
        }

        /// <summary>
        /// Overridable hook called from OnContextChanged, letting a derived control supply its own
        /// controller type.
        /// </summary>
        protected virtual ExpressionEditorController CreateExpressionEditorController(IntelliSenseRichEdit richEdit,
            IAutoCompleteWindow autoComplete,
            IExpressionDocumentationControl documentationControl,
            IToolTipProvider toolTipProvider,
            ExpressionEditorContext context) {
            return new ExpressionEditorController(richEdit,
                autoCompleteListViewModel,
                documentationControl, 
                new ExpressionEditorToolTipProvider(richEdit),
                Context);
        }

        /// <summary>
        /// Order matters: OnContextChanged creates the controller first, so OnEditValueChanged can
        /// then push EditValue into it.
        /// </summary>
        void OnExpressionEditorControlLoaded(object sender, RoutedEventArgs e) {
            OnContextChanged();
            if (richEdit != null) richEdit.FocusKeyCodeTextBox();
            OnEditValueChanged();
        }

        /// <summary>
        /// Shows hover text in its own ToolTip placed above the rich edit. StaysOpen false lets WPF
        /// close it on an outside click.
        /// </summary>
        class ExpressionEditorToolTipProvider : IToolTipProvider {
            readonly ToolTip toolTip;
            readonly IntelliSenseRichEdit richEdit;

            public ExpressionEditorToolTipProvider(IntelliSenseRichEdit richEdit) {
                toolTip = new ToolTip {
                    PlacementTarget = richEdit,
                    Placement = System.Windows.Controls.Primitives.PlacementMode.Top,
                    StaysOpen = false
                };
                this.richEdit = richEdit;
            }

            void IToolTipProvider.HideTooltip() {
                toolTip.IsOpen = false;
            }

            void IToolTipProvider.ShowTooltip(IEnumerable<KeyValuePair<string, string>> toolTipTexts,
                System.Drawing.Point position) {
                // Closing before reopening makes the tooltip open again at the new offsets instead
                // of staying where it was.
                if(toolTip.IsOpen)
                    toolTip.IsOpen = false;
                toolTip.Content = string.Join(Environment.NewLine + Environment.NewLine, toolTipTexts);
                // The position arrives in the editing surface's coordinates and is translated into
                // the rich edit's coordinates, which the tooltip offsets are measured from.
                var translate = richEdit.Surface.TranslatePoint(new System.Windows.Point(position.X, position.Y), richEdit);
                toolTip.HorizontalOffset = translate.X;
                toolTip.VerticalOffset = translate.Y;
                toolTip.IsOpen = true;
            }
        }

        /// <summary>
        /// Only the two angle-bracket entities are converted, in one direction or the other. For
        /// example "a &amp;lt; b" decodes to "a &lt; b" when toHTML is false, and "a &lt; b"
        /// encodes back when it is true. Other entities and ampersands are left as they are.
        /// </summary>
        internal static string PrepareTooltipText(string toolTipText, bool toHTML) {
            if(toolTipText == null)
                return null;
            if(!toHTML)
                return toolTipText
                    .Replace("&lt;", "<")
                    .Replace("&gt;", ">");
            return toolTipText
                .Replace("<", "&lt;")
                .Replace(">", "&gt;");
        }

        /// <summary>
        /// Uses the tooltip the template assigned to the rich edit and does nothing when there is
        /// none. On a hit, the controller's texts are joined by blank lines with their keys dropped
        /// and their entities decoded; otherwise the tooltip is collapsed and closed.
        /// </summary>
        void OnRichEditMouseMove(MouseEventArgs e) {
            var toolTip = System.Windows.Controls.ToolTipService.GetToolTip(richEdit) as ToolTip;
            if(toolTip == null)
                return;
            object info;
            IEnumerable<KeyValuePair<string, string>> toolTipTexts;
            var position = e.GetPosition(richEdit);
            if(controller != null &&
                controller.OnGetActiveObjectInfo(
                new System.Drawing.Point((int)position.X, (int)position.Y), out info, out toolTipTexts)) {
                toolTip.Content = PrepareTooltipText(string.Join(Environment.NewLine + Environment.NewLine, toolTipTexts.Select(x => x.Value)), false);
                toolTip.Visibility = Visibility.Visible;
                toolTip.IsOpen = true;
                return;
            }
            toolTip.Visibility = Visibility.Collapsed;
            toolTip.IsOpen = false;
        }

        /// <summary>
        /// Only a double-click jumps the caret to the selected error's line and position. The click
        /// is marked handled even when no error is selected, while single clicks fall through to
        /// the list.
        /// </summary>
        void OnErrorsMouseLeftButtonDown(MouseButtonEventArgs e) {
            if(e.ClickCount == 2) {
                var selectedError = errors.With(x => x.SelectedItem as ExpressionEditorController.ErrorInfo);
                if(selectedError != null && controller != null) {
                    controller.SetPosition(selectedError.Line, selectedError.Position);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// The handler keeps a reference to itself so it can unsubscribe. A true result with no
        /// errors commits the text and unsubscribes, and a false or null result unsubscribes
        /// without committing. A true result with errors shows a warning and cancels the close
        /// while staying subscribed.
        /// </summary>
        void InitializeClosingEvent(CurrentWindowService currentWindowService) {
            CancelEventHandler closing = null;
            closing = (s, e) => {
                // When the control is no longer inside any window the close goes ahead untouched.
                Window window = Window.GetWindow(this);
                if(window == null)
                    return;
                var dialogResult = window.DialogResult;
                if(dialogResult != null && (bool)dialogResult && CanSaveExpression()) {
                    this.SetCurrentValue(EditValueProperty, richEdit.Text);
                    currentWindowService.ActualWindow.Closing -= closing;
                    return;
                }
                if(dialogResult == null || !(bool)dialogResult) {
                    currentWindowService.ActualWindow.Closing -= closing;
                    return;
                }
                DoWithMessageBoxService(x => x.ShowMessage(EditorLocalizer.GetString(EditorStringId.ExpressionEditorContainsErrorsQuestion), XpfRichEditLocalizer.GetString(RichEditControlStringId.ExpressionEditorCnfirmCancelMessage), MessageButton.OK, MessageIcon.Warning));
                e.Cancel = true;
            };
            // No window at this point means no closing handler is attached, so no commit on close
            // will ever happen.
            useIntremediateEditValue = currentWindowService.ActualWindow == null;
            if (currentWindowService.ActualWindow != null) currentWindowService.ActualWindow.Closing += closing;
        }

        /// <summary>
        /// Each template application adds another CurrentWindowService behavior and another closing
        /// handler.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            richEdit = (IntelliSenseRichEdit)GetTemplateChild(PART_IntelliSenseRichEdit);
            errors = (ListBoxEdit)GetTemplateChild("PART_ErrorsList");
            CurrentWindowService currentWindowService = new CurrentWindowService();
            Interaction.GetBehaviors(this).Add(currentWindowService);
            InitializeClosingEvent(currentWindowService);
        }


        /// <summary>
        /// The intermediate text wins only in no-window mode, when it has been recorded and there
        /// are currently no errors. With column info, captions in the result are converted to field
        /// names.
        /// </summary>
        string Xpf.Editors.ExpressionEditor.Native.ISupportExpressionString.GetExpressionString(IDataColumnInfo columnInfo) {
            string result = EditValue;
            if (useIntremediateEditValue && intermediateEditValue != null && CanSaveExpression())
                result = intermediateEditValue;
            if (columnInfo != null)
                return UnboundExpressionConvertHelper.ConvertToFields(columnInfo, result);
            else
                return result;
        }

        /// <summary>
        /// With column info, field names are converted to captions first. Setting EditValue feeds
        /// the controller, and the direct text assignment keeps the rich edit in sync when no
        /// controller exists yet.
        /// </summary>
        void Xpf.Editors.ExpressionEditor.Native.ISupportExpressionString.SetExpressionString(IDataColumnInfo columnInfo, string value) {
            EditValue = (columnInfo == null)
                ? value 
                : UnboundExpressionConvertHelper.ConvertToCaption(columnInfo, value);
            if (richEdit != null && richEdit.Text != EditValue)
                richEdit.Text = EditValue;
        }

        /// <summary>
        /// Each access wraps the current Context in a new wrapper.
        /// </summary>
        AutoCompleteExpressionEditorContextWrapper IAutoCompleteExpressionEditor.Context {
            get { return new AutoCompleteExpressionEditorContextWrapper(Context); }
        }
    }
}
