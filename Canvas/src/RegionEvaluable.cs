using System;
using System.Collections.Generic;
using TalviMex.Manager;

namespace TalviMex.Control
{
	/// <summary>
	/// Region that the worksheet evaluates, top to bottom, with one Store of definitions.
	/// </summary>
	public abstract class RegionEvaluable : RegionBase
	{
		public enum EquCheckType
		{
			elementType = 0,
			value = 1
		}

		#region Fields

		protected Term[] terms;
		private int[] currentTermIndexes = new int[] { 0, 0 };
		private int[] selectedTermsIndexes = new int[] { -1, -1 };
		private string errorText = string.Empty;
		private int errorTerm = -1;
		private Errors errorId = Errors.NoError;
		private bool evaluable = true;
		private bool inDate;
		private bool inEvaluation;
		private List<AssemblyInfo> dependences = new List<AssemblyInfo>();
		private Definition[] values = new Definition[0];

		public event EvaluateActionEventHandler onEvaluationRequest;
		public event RegionEvaluationStateEventHandler onRegionEvaluationStateChanged;

		#endregion

		protected RegionEvaluable()
		{
			this.terms = new Term[0];
		}

		protected RegionEvaluable(RegionEvaluable value)
			: base(value)
		{
			this.terms = new Term[value.terms == null ? 0 : value.terms.Length];
			for (int i = 0; i < this.terms.Length; i++)
				this.terms[i] = new Term(value.terms[i]);
			this.evaluable = value.evaluable;
		}

		#region Properties

		/// <summary>
		/// The region's expression in postfix order; the getter returns the array that was set.
		/// </summary>
		public virtual Term[] Terms
		{
			get { return terms; }
			set { terms = value; }
		}

		public virtual int[] CurrentTermIndexes
		{
			get { return currentTermIndexes; }
			set { currentTermIndexes = value; }
		}

		public virtual int[] SelectedTermsIndexes
		{
			get { return selectedTermsIndexes; }
			set { selectedTermsIndexes = value; }
		}

		public virtual string ErrorText
		{
			get { return errorText; }
			set { errorText = value; }
		}

		public virtual int ErrorTerm
		{
			get { return errorTerm; }
			set { errorTerm = value; }
		}

		public Errors ErrorId
		{
			get { return errorId; }
			set { errorId = value; }
		}

		public virtual bool Evaluable
		{
			get { return evaluable; }
			set { evaluable = value; }
		}

		public virtual bool InDate
		{
			get { return inDate; }
			set { inDate = value; }
		}

		public virtual bool InEvaluation
		{
			get { return inEvaluation; }
			set { inEvaluation = value; }
		}

		public virtual List<AssemblyInfo> Dependences
		{
			get { return dependences; }
			set { dependences = value; }
		}

		/// <summary>
		/// Definitions that this region made in the last evaluation.
		/// </summary>
		public virtual Definition[] Values
		{
			get { return values; }
		}

		#endregion

		#region Evaluation

		public virtual void Evaluate(Store store)
		{
		}

		public virtual bool DoINeedToBeRecalculated(EquCheckType type)
		{
			return Evaluable;
		}

		public virtual void OnCommandSend(Term[] value)
		{
			Terms = value;
			PrePainter();
			RePainter();
		}

		/// <summary>
		/// Asks whoever holds the region (the worksheet or a region around it) to evaluate it.
		/// </summary>
		public void RequestForEvaluation(CalculateType type, RegionEvaluable sender, bool localEvaluation)
		{
			if (onEvaluationRequest != null)
				onEvaluationRequest(type, sender == null ? this : sender, localEvaluation);
		}

		protected void SetEvaluationState(bool state)
		{
			if (onRegionEvaluationStateChanged != null)
				onRegionEvaluationStateChanged(this, state);
		}

		/// <summary>
		/// Shows an error of evaluation on the region, at the term of the given position.
		/// </summary>
		protected void ShowError(Exception e, int position, Term element)
		{
			ErrorId = EvaluationException.GetErrorId(e);
			ErrorText = e.Message;
			ErrorTerm = position;
			InDate = true;
			PrePainter();
			RePainter();
		}

		/// <summary>
		/// Keeps the definitions made by the last evaluation.
		/// </summary>
		protected void SetValues(Definition[] values)
		{
			this.values = values;
		}

		internal void ClearError()
		{
			ErrorId = Errors.NoError;
			ErrorText = string.Empty;
			ErrorTerm = -1;
		}

		#endregion
	}
}
