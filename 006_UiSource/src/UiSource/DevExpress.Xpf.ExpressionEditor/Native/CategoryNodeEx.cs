/*
 * Extends a category node with a list of child nodes so categories can be shown as a tree. Two
 * such nodes are equal when their IDs match.
 */
using System.Collections.ObjectModel;
using DevExpress.DataAccess.Native.ExpressionEditor;
namespace DevExpress.Xpf.ExpressionEditor.Native {
	public class CategoryNodeEx : CategoryNode {
		public ObservableCollection<CategoryNodeEx> Children { get;  private set; }
		public CategoryNodeEx() {
			Children = new ObservableCollection<CategoryNodeEx>();
		}
		/// <summary>
		/// Copies the five base fields from the given node. Children starts empty and is filled by
		/// the caller.
		/// </summary>
		public CategoryNodeEx(CategoryNode node)
			: this() {
				ID = node.ID;
				ParentID = node.ParentID;
				ParentCategory = node.ParentCategory;
				Category = node.Category;
				DisplayName = node.DisplayName;
		}
		public override bool Equals(object obj) {
			var node = obj as CategoryNodeEx;
			if (node != null)
				return ID == node.ID;
			return base.Equals(obj);
		}
		public override int GetHashCode() {
				return ID;
		}
	}
}
