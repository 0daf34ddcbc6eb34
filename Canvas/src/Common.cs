using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TalviMex.Manager;

namespace TalviMex.Control
{
	#region Delegates

	public delegate void ButtonAction(MenuButtonArgs args);

	public delegate RegionBase DragAndDropAction(string fileName);

	public delegate void EvaluateActionEventHandler(CalculateType type, RegionEvaluable sender, bool localEvaluation);

	public delegate void RegionEventHandler(RegionBase sender);

	public delegate void RegionEvaluationStateEventHandler(RegionBase sender, bool state);

	public delegate void NeedToDrawCustomLineEventHandler(PaintEventArgs e, Pen pen, int x1, int y1, int x2, int y2);

	public delegate void StatusEventHandler(RegionBase sender, string message);

	#endregion

	#region Enums

	/// <summary>
	/// Kind of evaluation: Numeric ("=") and Symbolic ("—") name a region's result; Run, Local and
	/// Calculate name who asks for it (the user, the region itself, a plot after panning).
	/// </summary>
	public enum CalculateType
	{
		Undefined = 0,
		Numeric = 1,
		Symbolic = 2,
		Run = 3,
		Local = 4,
		Calculate = 5
	}

	public enum MenuButtonBehavior
	{
		Simple = 0,
		AlwaysEnabled = 1
	}

	public enum RegionSelectionStatus
	{
		OnlyRegion = 0,
		Text = 1
	}

	public enum WorksheetEditStatus
	{
		Editable = 0,
		NotEditable = 1
	}

	#endregion

	#region Region capabilities

	public interface IRegionWithEditableText
	{
		string SerializedValue { get; set; }
		bool TryGetPreviousChar(out char letter);
		bool SetPreviousChar(char letter);
	}

	public interface IRegionWithInputData
	{
		bool InputDataVisibility { get; set; }
	}

	public interface IRegionWithTooltip
	{
		bool TryGetTooltip(out Bitmap bmp);
	}

	public interface IRegionFormatable
	{
		bool Bold { get; }
		bool Italic { get; }
		bool Underline { get; }
	}

	#endregion

	#region History

	/// <summary>
	/// One undo/redo step of a region; <see cref="RegionBase.PushHistoryStep"/> fills the common fields.
	/// </summary>
	public class HistoryStepBase
	{
		public Point Location;
		public Color TextColor;
		public Color BackColor;
		public float FontHeight;
		public bool Border;
	}

	/// <summary>
	/// Step of an evaluable region: its terms and evaluate flag, filled by PushHistoryStep.
	/// </summary>
	public class HistoryStepEvaluable : HistoryStepBase
	{
		public Term[] value;
		public bool evaluate;
	}

	#endregion

	/// <summary>
	/// Error of evaluation at a term of the region.
	/// </summary>
	public class RegionException : Exception
	{
		private int position;
		private Term element;

		public RegionException(string message, int position, Term element)
			: base(message)
		{
			this.position = position;
			this.element = element;
		}

		public int Position
		{
			get { return position; }
		}

		public Term Element
		{
			get { return element; }
		}
	}
}
