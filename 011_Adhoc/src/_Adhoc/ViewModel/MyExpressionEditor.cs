/*
 * Expression editor control whose constructor stores a caller-supplied flag in a private field.
 */
using DevExpress.Xpf.Editors.ExpressionEditor;

namespace Weldemex.BI.Adhoc.ViewModel
{
    public class MyExpressionEditor : ExpressionEditorControl
    {
        private bool simpleEditor;

        public MyExpressionEditor(bool simpleEditor)
        {
            this.simpleEditor = simpleEditor;
        }
    }
}
