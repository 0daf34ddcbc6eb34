#region Using directives

using System;
using System.Text;

#endregion

namespace TalviMex.Manager
{
	public partial class Converter {
		private sealed partial class PostfixConverter {
			/// <summary>
			/// Перевод выражения в термы в обратной польской записи.
			/// </summary>
			/// <param name="value">Выражение в обычной форме.</param>
			/// <returns>Термы, корень выражения последний.</returns>
			public static Term[] Parse(string value) {
				Term[] terms = new PostfixConverter().ToPostfix(ref value).ToArray();
				Array.Reverse(terms);
				return terms;
			}
		}
		private sealed partial class StringConverter {
			/// <summary>
			/// Перевод термов в обратной польской записи в обычную запись.
			/// </summary>
			/// <param name="value">Термы выражения.</param>
			/// <returns>Строковый вид выражения.</returns>
			public string ConvertToString(Term[] value) {
				items = new Item[value.Length];
				length = 0;
				foreach (Term term in value) {
					int count = term.ChildCount;
					if (count == 0) { items[length++] = new Item(null, false, term.Text); continue; }
					length -= count;
					string text;
					if (term.Type == TermType.Bracket) {
						text = term.Text + items[length].Operand + (term.Text == Brackets.LeftInvisible ? Brackets.RightInvisible : Brackets.RightVisible);
					}
					else if (term.Type == TermType.Operator) {
						bool word = Char.IsLetter(term.Text[0]);
						string op = word ? " " + term.Text + " " : term.Text;
						if (count == 1) { text = op + Wrap(items[length], term.Text, true); }
						else { text = Wrap(items[length], term.Text, false) + op + Wrap(items[length + 1], term.Text, true); }
						items[length++] = new Item(term.Text, word, text);
						continue;
					}
					else {
						StringBuilder sb = new StringBuilder(term.Text).Append(Brackets.LeftVisible);
						for (int i = 0; i < count; i++) {
							if (i > 0) { sb.Append(GlobalParams.ArgumentsSeparator); }
							sb.Append(items[length + i].Operand);
						}
						text = sb.Append(Brackets.RightVisible).ToString();
					}
					items[length++] = new Item(null, false, text);
				}
				StringBuilder result = new StringBuilder();
				for (int i = 0; i < length; i++) { result.Append(items[i].Operand); }
				return result.ToString();
			}
			// Brackets an argument that binds looser than its operator (or as loose, on the right).
			private static string Wrap(Item item, string op, bool right) {
				int priority = MathMethods.Priority(item.Operator), level = MathMethods.Priority(op);
				if (priority < level || (right && priority == level && priority < 12)) { return Brackets.LeftVisible + item.Operand + Brackets.RightVisible; }
				return item.Operand;
			}
		}
	}
}
