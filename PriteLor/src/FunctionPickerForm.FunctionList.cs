/*
 * The function list of FunctionPickerForm (as Handheld/Functions.FunctionList.cs is of its twin
 * Functions): choosing a section fills the function list with the built-in functions and those that the
 * enabled plug-ins handle, sorted by name. A function belongs to the sections its Manager tag
 * names; one whose tag names none of the form's sections (Unknown, complex numbers) is Common.
 */
using System;
using System.Collections.Generic;
using TalviMex.Manager;

public sealed partial class FunctionPickerForm
{
	private void lstIndex_SelectedIndexChanged(object sender, EventArgs e)
	{
		if (lstIndex.SelectedIndex == -1) return;
		FunctionSections section = GetFunctionSection(lstIndex.SelectedIndex);
		List<TermInfo> terms = new List<TermInfo>(GlobalParams.BuiltInFunctions);
		foreach (PluginInfo pi in GlobalParams.Plugins)
			if (pi.Enabled && pi.Plugin is IPluginHandleEvaluation)
				terms.AddRange(((IPluginHandleEvaluation)pi.Plugin).TermsHandled);
		List<FunctionItem> items = new List<FunctionItem>();
		foreach (TermInfo info in terms)
		{
			FunctionSections kind = info.Section & GetFunctionSection(0);
			if (info.Type == TermType.Function && ((kind == 0 ? FunctionSections.Common : kind) & section) != 0)
				items.Add(new FunctionItem(info.Text, info.ToString().Substring(info.Text.Length).Replace("\n", "\r\n"), info.ChildCount, 0));
		}
		items.Sort();
		lstContent.Items.Clear();
		lstContent.Items.AddRange(items.ToArray());
		if (lstContent.Items.Count > 0) lstContent.SelectedIndex = 0;
		lstContent.Invalidate();
	}
}
