using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using TalviMex.Manager;
using TalviMex.Math;

namespace TalviMex.Control
{
	/// <summary>
	/// The math input region: its Terms are parsed by the Manager's Converter from the linear text
	/// typed into it; a trailing "=" (or "—") asks for the numeric (or symbolic) result, which
	/// evaluation puts in place of the placeholder "#" and which is drawn after the input.
	/// </summary>
	public class MathRegion : RegionEvaluable, IRegionWithEditableText
	{
		#region Fields

		private string text;
		private int caret;
		private bool stale;
		private bool unparsed;
		private string shown;
		private OptimizationType optimize;

		#endregion

		#region Constructors

		public MathRegion()
		{
			this.terms = new Term[] { Placeholder() };
			this.text = string.Empty;
			this.optimize = GlobalParams.DefinitionOptimization;
		}

		public MathRegion(MathRegion value)
			: base(value)
		{
			this.text = value.text;
			this.caret = value.caret;
			this.stale = value.stale;
			this.optimize = value.optimize;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The stored array: a caller may fill it in place after setting it.
		/// </summary>
		public override Term[] Terms
		{
			get { return terms; }
			set
			{
				terms = value;
				stale = true;
				unparsed = false;
				InDate = false;
			}
		}

		public OptimizationType Optimize
		{
			get { return optimize; }
		}

		/// <summary>
		/// The typed text, without the result.
		/// </summary>
		public string Text
		{
			get
			{
				Actualize();
				return text;
			}
		}

		#endregion

		#region Terms and text

		private static Term Placeholder()
		{
			return new Term("#", TermType.Operand, 0);
		}

		private static bool IsEqualSign(Term term)
		{
			return term != null && term.Type == TermType.Operator && term.ChildCount == 2 &&
				(term.Text == Operator.NumericEqual || term.Text == Operator.SymbolicEqual);
		}

		private bool IsEmptyTerms
		{
			get { return terms == null || terms.Length == 0 || (terms.Length == 1 && terms[0] != null && terms[0].Text == "#"); }
		}

		/// <summary>
		/// The input and the result of a region that asks for one; the result is null otherwise.
		/// </summary>
		private void SplitTerms(out Term[] input, out Term[] result)
		{
			result = null;
			input = terms;
			if (terms.Length > 0 && IsEqualSign(terms[terms.Length - 1]))
			{
				Term[][] parts = TalviMex.Manager.Expression.Split(terms, terms.Length - 1);
				input = parts[0];
				result = parts[1];
			}
		}

		/// <summary>
		/// Rebuilds the text from Terms after they were set from outside; the kept text of a region
		/// that did not parse is parsed again, so that it shows its error.
		/// </summary>
		private void Actualize()
		{
			if (!stale)
				return;
			stale = false;
			if (IsEmptyTerms)
				text = string.Empty;
			else if (terms.Length == 1 && terms[0].Type == TermType.Operator && terms[0].ChildCount == 0)
			{
				text = terms[0].Text;
				Parse();
			}
			else
			{
				Term[] input, result;
				SplitTerms(out input, out result);
				text = Converter.ToString(input).Replace(Operator.Definition, ":=") + (result == null ? "" : terms[terms.Length - 1].Text);
			}
			caret = text.Length;
		}

		/// <summary>
		/// Parses the text into Terms; an error of parsing, or a postfix in which a term lacks its
		/// operands ("x+"), is shown on the region, whose Terms then keep the text as one operator
		/// without operands, for undo, redo and the file.
		/// </summary>
		private void Parse()
		{
			ClearError();
			InDate = false;
			unparsed = false;
			string input = text.Replace(":=", Operator.Definition);
			Term equal = null;
			if (input.EndsWith(Operator.NumericEqual) || input.EndsWith(Operator.SymbolicEqual))
			{
				equal = new Term(input.Substring(input.Length - 1), TermType.Operator, 2);
				input = input.Substring(0, input.Length - 1);
			}
			if (input.Trim().Length == 0)
			{
				terms = new Term[] { Placeholder() };
				return;
			}
			try
			{
				Term[] parsed = Converter.ToTerms(input);
				int depth = 0;
				foreach (Term term in parsed)
					if ((depth += 1 - term.ChildCount) < 1)
						throw new EvaluationException(Errors.CanNotParse);
				if (equal != null)
				{
					Array.Resize(ref parsed, parsed.Length + 2);
					parsed[parsed.Length - 2] = Placeholder();
					parsed[parsed.Length - 1] = equal;
				}
				terms = parsed;
			}
			catch (Exception e)
			{
				unparsed = true;
				terms = new Term[] { new Term(text, TermType.Operator, 0) };
				ShowError(e, -1, Term.Empty);
			}
		}

		#endregion

		#region Evaluation

		/// <summary>
		/// Evaluates the region with the definitions above it; its own definitions go into the store.
		/// </summary>
		public override void Evaluate(Store store)
		{
			if (IsEmptyTerms || !Evaluable || unparsed)
				return;
			int count = store.Count;
			try
			{
				Term[] input, result;
				SplitTerms(out input, out result);
				if (result == null)
					Decision.Preprocessing(input, ref store);
				else
				{
					if (terms[terms.Length - 1].Text == Operator.SymbolicEqual)
						result = Decision.SymbolicCalculation(input, ref store);
					else
						result = Decision.NumericCalculation(input, ref store).obj.ToTerms();
					Term[] all = new Term[input.Length + result.Length + 1];
					input.CopyTo(all, 0);
					result.CopyTo(all, input.Length);
					all[all.Length - 1] = terms[terms.Length - 1];
					terms = all;
				}
				ClearError();
				InDate = true;
			}
			catch (RegionException e)
			{
				ShowError(e, e.Position, e.Element);
			}
			catch (Exception e)
			{
				ShowError(e, -1, Term.Empty);
			}
			Definition[] made = new Definition[System.Math.Max(0, store.Count - count)];
			for (int i = 0; i < made.Length; i++)
				made[i] = store[count + i];
			SetValues(made);
			RePainter();
		}

		#endregion

		#region Editing

		public override void OnCommandSend(string value)
		{
			Actualize();
			string before = text;
			switch (value)
			{
				case "":
					break;
				case "BACK":
				case "\b":
					if (caret > 0)
					{
						text = text.Remove(caret - 1, 1);
						caret--;
					}
					break;
				case "DELETE":
					if (caret < text.Length)
						text = text.Remove(caret, 1);
					break;
				case "LEFT":
					caret = System.Math.Max(0, caret - 1);
					break;
				case "RIGHT":
					caret = System.Math.Min(text.Length, caret + 1);
					break;
				case "HOME":
				case "UP":
					caret = 0;
					break;
				case "END":
				case "DOWN":
					caret = text.Length;
					break;
				case "SELECTALL":
					break;
				default:
					text = text.Insert(caret, value);
					caret += value.Length;
					break;
			}
			if (text != before)
			{
				Parse();
				HistoryManager("text");
			}
			PrePainter();
			RePainter();
		}

		public override void OnMouseDown(MouseEventArgs e)
		{
			Actualize();
			Focused = true;
			using (Bitmap bmp = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				caret = text.Length;
				for (int i = 0; i <= text.Length; i++)
					if (4 + g.MeasureString(text.Substring(0, i), Font).Width >= e.X)
					{
						caret = i;
						break;
					}
			}
			RePainter();
		}

		public override CursorType GetCursorType(MouseEventArgs e)
		{
			return CursorType.Insertion;
		}

		public override bool IsEmpty()
		{
			return IsEmptyTerms;
		}

		public override bool Copy()
		{
			Actualize();
			if (text.Length == 0)
				return false;
			Clipboard.SetDataObject(text, true);
			return true;
		}

		public override bool Paste()
		{
			IDataObject data = Clipboard.GetDataObject();
			if (data == null || !data.GetDataPresent(DataFormats.UnicodeText))
				return false;
			OnCommandSend((string)data.GetData(DataFormats.UnicodeText));
			return true;
		}

		#endregion

		#region Drawing

		public override void PrePainter()
		{
			Actualize();
			shown = text;
			Term[] input, result;
			SplitTerms(out input, out result);
			if (result != null && InDate && !(result.Length == 1 && result[0].Text == "#"))
				shown = text + Converter.ToString(result);
			using (Bitmap bmp = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				SizeF line = g.MeasureString(shown.Length == 0 ? " " : shown, Font);
				int width = (int)line.Width + 8, height = (int)line.Height + 4;
				if (!string.IsNullOrEmpty(ErrorText))
					height += Font.Height;
				Size size = new Size(width, height);
				if (size != Size)
					Size = size;
			}
		}

		public override void OnPaint(PaintEventArgs e)
		{
			if (shown == null)
				PrePainter();
			base.OnPaint(e);
			int x = e.ClipRectangle.X + 4, y = e.ClipRectangle.Y + 2;
			e.Graphics.DrawString(shown, Font, brush[0], x, y);
			if (Focused)
			{
				int cx = x + (int)(e.Graphics.MeasureString(text.Substring(0, System.Math.Min(caret, text.Length)) + ".", Font).Width - e.Graphics.MeasureString(".", Font).Width);
				CustomLineDrawing(e, pen[0], cx - e.ClipRectangle.X, 2, cx - e.ClipRectangle.X, Size.Height - 2 - (string.IsNullOrEmpty(ErrorText) ? 0 : Font.Height));
			}
			if (!string.IsNullOrEmpty(ErrorText))
				using (Brush error = new SolidBrush(GlobalParams.ControlColors[4]))
					e.Graphics.DrawString(ErrorText, Font, error, x, y + Font.Height);
		}

		#endregion

		#region Undo/redo

		public override void HistoryManager(string referer)
		{
			if (UnReDoPoint >= 0 && UnReDO[UnReDoPoint] is HistoryStepEvaluable)
			{
				HistoryStepEvaluable step = (HistoryStepEvaluable)UnReDO[UnReDoPoint];
				bool same = step.Location == Location && step.evaluate == Evaluable && step.value.Length == terms.Length;
				for (int i = 0; same && i < terms.Length; i++)
					same = step.value[i] == terms[i];
				if (same)
					return;
			}
			this.referer = referer;
			PushHistoryStep(new HistoryStepEvaluable());
		}

		protected override void AcceptHistoryStep(HistoryStepBase step)
		{
			if (step is HistoryStepEvaluable)
			{
				HistoryStepEvaluable evaluable = (HistoryStepEvaluable)step;
				Term[] value = new Term[evaluable.value.Length];
				for (int i = 0; i < value.Length; i++)
					value[i] = new Term(evaluable.value[i]);
				Terms = value;
				Evaluable = evaluable.evaluate;
			}
			base.AcceptHistoryStep(step);
		}

		public override void InitHistory()
		{
			Terms = new Term[] { Placeholder() };
			base.InitHistory();
		}

		#endregion

		#region Serialization

		public override RegionBase Clone()
		{
			return new MathRegion(this);
		}

		public override string ToString()
		{
			Actualize();
			return text;
		}

		#endregion

		#region IRegionWithEditableText Members

		string IRegionWithEditableText.SerializedValue
		{
			get { return ToString(); }
			set
			{
				text = value;
				caret = text.Length;
				stale = false;
				Parse();
			}
		}

		bool IRegionWithEditableText.TryGetPreviousChar(out char letter)
		{
			Actualize();
			letter = caret > 0 ? text[caret - 1] : '\0';
			return caret > 0;
		}

		bool IRegionWithEditableText.SetPreviousChar(char letter)
		{
			Actualize();
			if (caret == 0)
				return false;
			text = text.Remove(caret - 1, 1).Insert(caret - 1, letter.ToString());
			Parse();
			return true;
		}

		#endregion
	}
}
