/*
 * Expression token holding its text, its kind and its child count, compared by value on those
 * three fields.
 */
using System;

namespace TalviMex.Manager
{
    public class Term : IEquatable<Term>
    {
        private string _text;
        private TermType _type;
        private int _childCount;

        public Term(string text, TermType type, int childCount)
        {
            Text = text;
            Type = type;
            ChildCount = childCount;
        }
        public Term(Term value)
        {
            Text = value.Text;
            Type = value.Type;
            ChildCount = value.ChildCount;
        }

        /// <summary>
        /// An empty operand with no children, one instance for all users; its setters are public,
        /// so a change to it is seen everywhere.
        /// </summary>
        public static readonly Term Empty = new Term(string.Empty, TermType.Operand, 0);

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        public TermType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        public int ChildCount
        {
            get { return _childCount; }
            set { _childCount = value; }
        }

        public static bool operator ==(Term c1, Term c2)
        {
            // Two nulls are equal and one null never equals a term; the casts to object keep this
            // operator from calling itself.
            if ((object)c1 == null || (object)c2 == null)
                return ((object)c1 == null && (object)c2 == null);

            return c1.Text == c2.Text && c1.Type == c2.Type &&
                c1.ChildCount == c2.ChildCount;
        }
        public static bool operator !=(Term c1, Term c2)
        {
            return !(c1 == c2);
        }

        public override bool Equals(object obj)
        {
            // The runtime types must match, so a Term and a TermInfo with the same fields are
            // unequal here, though == on them returns true.
            if (obj == null || this.GetType() != obj.GetType())
                return false;

            Term c = (Term)obj;
            return (this == c);
        }
        bool IEquatable<Term>.Equals(Term other)
        {
            return (this == other);
        }

        public override int GetHashCode()
        {
            // Built from the same three fields as ==, so equal terms hash alike.
            return (Text == null ? 0 : Text.GetHashCode()) ^ (int)Type ^ ChildCount;
        }

        public override string ToString()
        {
            string txt = Text;

            // Functions and operators show their child count, e.g. "sin" with one child prints
            // "sin[1]".
            if (Type == TermType.Function || Type == TermType.Operator)
                txt = txt + "[" + ChildCount + "]";

            return txt;
        }
    }
}
