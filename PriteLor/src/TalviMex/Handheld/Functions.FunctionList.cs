/*
 * The function list of the function picker: choosing a section fills the function list, sorted by
 * name, with the built-in functions and those that the enabled plug-ins handle, the Manager's
 * operators and boolean operators, its constants and the page's user-defined functions. Each item
 * keeps its help text (a function's signature and description) and its argument count, 0 for an
 * operator or a constant, which is inserted without brackets.
 */
using System;
using System.Collections.Generic;
using TalviMex.Manager;
using TalviMex.Control;

namespace TalviMex.Handheld
{
	public partial class Functions
	{
		/// <summary>
		/// The worksheet whose user-defined functions the User-defined section lists.
		/// </summary>
		public Worksheet currentFile = null;

		private void listBox2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (listBox2.SelectedIndex == -1) return;
			FunctionSection section = GetFunctionSection(listBox2.SelectedIndex);
			List<TermInfo> terms = new List<TermInfo>(GlobalParams.BuiltInFunctions);
			foreach (PluginInfo pi in GlobalParams.Plugins)
				if (pi.Enabled && pi.Plugin is IPluginHandleEvaluation)
					terms.AddRange(((IPluginHandleEvaluation)pi.Plugin).TermsHandled);
			List<ListBoxItem> items = new List<ListBoxItem>();
			foreach (TermInfo info in terms)
			{
				// Matrix and vector functions belong to Vectors and MatrixAlgebra, the others to Functions.
				FunctionSection kind = info.Section == FunctionSections.MatricesAndVectors ? FunctionSection.Vectors | FunctionSection.MatrixAlgebra : FunctionSection.Functions;
				if (info.Type == TermType.Function && (kind & section) != 0)
					items.Add(new ListBoxItem(info.Text, info.ToString().Substring(info.Text.Length).Replace("\n", "\r\n"), info.ChildCount, 0));
			}
			// The boolean operators rank 3 to 5; the empty operator is no operator to insert.
			foreach (string op in Operator.GetArray)
				if (op != Operator.EmptyOperator && ((MathMethods.Priority(op) >= 3 && MathMethods.Priority(op) <= 5 ? FunctionSection.BooleanExpressions : FunctionSection.Operators) & section) != 0)
					items.Add(new ListBoxItem(op, String.Empty, 0, 0));
			for (int i = 0; i < GlobalParams.BuiltInVariables.GetLength(0) && (section & FunctionSection.Constants) != 0; i++)
				items.Add(new ListBoxItem((string)GlobalParams.BuiltInVariables[i, 0], "\r\n\r\n" + GlobalParams.BuiltInVariables[i, 1], 0, 0));
			if (currentFile != null && (section & FunctionSection.UserDefined) != 0)
				foreach (RegionBase region in currentFile.Regions)
					if (region is RegionEvaluable)
						foreach (Definition definition in ((RegionEvaluable)region).Values)
							if (definition.IsFunction)
								items.Add(new ListBoxItem(definition.Name, definition.ToString().Substring(definition.Name.Length), definition.Variables.Length, 0));
			items.Sort();
			listBoxFunctions.Items.Clear();
			listBoxFunctions.Items.AddRange(items.ToArray());
			if (listBoxFunctions.Items.Count > 0) listBoxFunctions.SelectedIndex = 0;
			listBoxFunctions.Invalidate();
		}
	}
}
