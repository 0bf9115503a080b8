/*
 * Builds the ExpressionEditorContext by reading functions, operators, constants and variables from
 * an IExpressionEditor, a new ExpressionEditorControl when none is given, and handing them to the
 * DataAccess context helper. The gathered lists, the editor and FieldDescriptionPrefix live in
 * static fields that each GetContext call overwrites, so all callers share that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Data.ExpressionEditor;
using DevExpress.Xpf.ExpressionEditor.Native;
using System.Text.RegularExpressions;

namespace DevExpress.Xpf.ExpressionEditor
{
	//
	// Summary:
	//     Provides information required to show the Expression Editor Form and access to
	//     the ExpressionEditorControl.
	public static class ExpressionEditorContextHelper
	{
		private const string aggregateCategoryName = "Aggregate";

		private static IEnumerable<FunctionInfo> functions;
		private static IEnumerable<OperatorInfo> operators;
		private static IEnumerable<ConstantInfo> constants;
		private static IEnumerable<VariableInfo> variables;
		private static IExpressionEditor expressionEditor;
		/// <summary>
		/// A ColumnInfo with the Variables category by default; GetByCategory uses the
		/// parameterless constructor, so variables read from the editor land in that category.
		/// </summary>
		private class VariableInfo : ColumnInfo
		{
			public const string DefaultVariableCategoryName = "Variables";
			public VariableInfo()
				: base(DefaultVariableCategoryName)
			{
			}
			public VariableInfo(string category) : base(category)
			{
			}
		}
		//
		// Summary:
		//     Gets an Expression Editor context.
		//
		// Parameters:
		//   includeAggregateFunctions:
		//     Indicates whether the Expression Editor window has or hasn't aggregate
		//     function support.
		//
		//   includeLikeOperator:
		//     Indicates whether the Expression Editor window has or hasn't Like operator
		//     support.
		//
		//   includeVariables:
		//     Indicates whether the Expression Editor window has or hasn't variables support.
		//
		//   editor:
		//     Indicates the Expression Editor control instance.
		//
		// Returns:
		//     An Expression Editor context.
		public static ExpressionEditorContext GetContext(bool includeAggregateFunctions, bool includeLikeOperator, bool includeVariables = false, IExpressionEditor editor = null)
		{
			// Rich documentation applies only when no editor is passed and the global flag is on;
			// that branch builds the context without the collected constants, functions and
			// operators.
			bool isRichDocumentation = editor == null && ExpressionEditorContext.UseRichDocumentation;
			expressionEditor = editor ?? new DevExpress.Xpf.Editors.ExpressionEditor.ExpressionEditorControl();
			functions = GetFunctions(expressionEditor);
			operators = GetOperators(expressionEditor);
			constants = GetConstants(expressionEditor);
			variables = GetVariables(expressionEditor);
			// Read on each call from the editor's resource strings, so the prefix follows the last
			// editor used.
			FieldDescriptionPrefix = expressionEditor.GetResourceString("Fields Description Prefix");
			var colorProvider = new ExpressionEditorColorProvider();
			var context = 
				isRichDocumentation ? 
				global::DevExpress.DataAccess.ExpressionEditor.ExpressionEditorContextHelper.CreateContext(includeAggregateFunctions, includeLikeOperator, colorProvider) :
				global::DevExpress.DataAccess.ExpressionEditor.ExpressionEditorContextHelper.CreateContext(includeAggregateFunctions, includeLikeOperator, constants, functions, operators, colorProvider);
			context.OptionsBehavior.CapitalizeFunctionNames = false;
			// Variables join the context's Columns only on request; otherwise they are read but
			// unused.
			if(includeVariables)
				context.Columns.AddRange(variables);
			return context;
		}
		public static string FieldDescriptionPrefix { get; private set; }

		/// <summary>
		/// Defaults: aggregate functions and the Like operator on, variables off, a new editor
		/// control.
		/// </summary>
		public static ExpressionEditorContext GetContext() { return GetContext(true, true, false, null); }
		static IEnumerable<FunctionInfo> GetFunctions(IExpressionEditor expressionEditor)
		{
			// A lazy iterator: functions are read from the editor only when the stored sequence is
			// enumerated, and again on each enumeration. Name keeps only ASCII letters, so "Now()"
			// becomes "Now".
			foreach(var item in DevExpress.Data.Filtering.Helpers.FunctionOperatorHelper.GetAllFunctionInfo(expressionEditor))
				yield return new FunctionInfo()
				{
					FunctionCategory = item.Category.ToString(),
					Description = item.Description,
					DisplayName = item.Function,
					CaretOffset = item.CursorOffset,
					Name = Regex.Replace(item.Function, @"[^a-zA-Z]+", "")
				};

		}
		static IEnumerable<OperatorInfo> GetOperators(IExpressionEditor expressionEditor) { return GetByCategory<OperatorInfo>(expressionEditor, expressionEditor.GetResourceString("Operators.Text")); }
		static IEnumerable<ConstantInfo> GetConstants(IExpressionEditor expressionEditor) { return GetByCategory<ConstantInfo>(expressionEditor, expressionEditor.GetResourceString("Constants.Text")); }
		static IEnumerable<VariableInfo> GetVariables(IExpressionEditor expressionEditor) { return GetByCategory<VariableInfo>(expressionEditor, expressionEditor.GetResourceString("Variables.Text")); }

		/// <summary>
		/// Reads eagerly, unlike GetFunctions: the category helper fills its items first, each item
		/// is taken as a string name paired with its description, and ToArray fixes the result.
		/// </summary>
		static IEnumerable<T> GetByCategory<T>(IExpressionEditor editor, string category) where T : ItemInfoBase, new()
		{
			var items = ItemClickHelper.Instance(category, editor);
			items.FillItems();
			return ((object[])items.GetItems()).Select(i =>
			{
				var name = (string)i;
				return new T()
				{
					Name = name,
					Description = items.GetDescription(name)
				};
			}).ToArray();
		}
	}
}
