/*
 * The other half of the function picker: choosing a section fills the function list with the
 * built-in functions and those that the enabled plug-ins handle, sorted by name. Each item keeps
 * the Manager's help text of its term (signature and description) and its argument count.
 */
using System;
using System.Collections.Generic;
using TalviMex.Manager;

namespace TalviMex.Handheld
{
	public partial class Functions
	{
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
			items.Sort();
			listBoxFunctions.Items.Clear();
			listBoxFunctions.Items.AddRange(items.ToArray());
			if (listBoxFunctions.Items.Count > 0) listBoxFunctions.SelectedIndex = 0;
			listBoxFunctions.Invalidate();
		}
	}
}
