#region Using directives

using System;
using System.Linq;
using System.Text;

#endregion

namespace TalviMex.Manager
{
	/// <summary>
	/// Класс преобразования термов выражения в строковый тип и обратно.
	/// </summary>
	public partial class Converter {
		/// <summary>
		/// Конструктор <see cref="Converter"/> с параметрами по умолчанию.
		/// </summary>
		public Converter() { }
		#region ToString
		/// <summary>
		/// Приведение термов к строковому типу.
		/// </summary>
		/// <param name="value">Список термов выражения.</param>
		/// <returns>Строковый вид выражения.</returns>
		public static string ToString(Term[] value) { return new StringConverter().ConvertToString(value); }
		/// <summary>
		/// Приведение термов к стандартному строковому виду (со стандартным разделителем аргументов и десятичным разделителем).
		/// </summary>
		/// <param name="value">Список термов выражения.</param>
		/// <returns>Строковый вид выражения с общепринятыми разделителями.</returns>
		public static string ToStringStandard(Term[] value) {
			string str = ToString(value);
			str = CorrectExpressionString(str, GlobalParams.DecimalSymbol, GlobalParams.DecimalSymbolStandard, GlobalParams.ArgumentsSeparator, GlobalParams.ArgumentsSeparatorStandard);
			return str;
		}
		#endregion
		#region ToTerms
		/// <summary>
		/// Приведение строкового вида к термам (при установленных параметрах по умолчанию).
		/// </summary>
		/// <param name="value">Строковый вид выражения в простом виде (например: "1+1").</param>
		/// <returns>Список термов выражения.</returns>
		public static Term[] ToTerms(string value) {
			return PostfixConverter.Parse(value);
		}
		/// <summary>
		/// Приведение строкового вида с разделителями по умолчанию к термам.
		/// </summary>
		/// <param name="value">Строковый вид выражения.</param>
		/// <returns>Список термов выражения.</returns>
		public static Term[] ToTermsStandard(string value) {
			value = CorrectExpressionString(value, GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbol, GlobalParams.ArgumentsSeparatorStandard, GlobalParams.ArgumentsSeparator);
			return ToTerms(value);
		}
		#endregion
		#region Correcting Decimal Symbol and Arguments Separator
		/// <summary>
		/// Коррекция десятичных разделителей и разделителей аргументов строкового типа.
		/// </summary>
		/// <param name="value">Строка для коррекции.</param>
		/// <param name="decimalSymbolFrom">Текущий вид символа десятичного разделителя.</param>
		/// <param name="decimalSymbolTo">Новый вид символа десятичного разделителя.</param>
		/// <param name="argumentsSeparatorFrom">Текущий вид символа разделителя аргументов.</param>
		/// <param name="argumentsSeparatorTo">Новый вид разделителя аргументов.</param>
		/// <returns>Преобразованная строка.</returns>
		public static string CorrectExpressionString(string value, char decimalSymbolFrom, char decimalSymbolTo, char argumentsSeparatorFrom, char argumentsSeparatorTo) {
			if (decimalSymbolFrom != decimalSymbolTo || argumentsSeparatorFrom != argumentsSeparatorTo) {
				StringBuilder sb = new StringBuilder(value.Length);
				bool quoteIgnore = false;
				foreach (char ch in value) {
					if (ch == '"') { quoteIgnore = !quoteIgnore; }
					if (!quoteIgnore && ch == decimalSymbolFrom) { sb.Append(decimalSymbolTo); }
					else if (!quoteIgnore && ch == argumentsSeparatorFrom) { sb.Append(argumentsSeparatorTo); }
					else { sb.Append(ch); }
				}
				value = sb.ToString();
			}
			return value;
		}
		/// <summary>
		/// Коррекция десятичных разделителей и разделителей аргументов с типом term.
		/// </summary>
		/// <param name="value">Массив термов для коррекции.</param>
		/// <param name="decimalSymbolFrom">Текущий вид символа десятичного разделителя.</param>
		/// <param name="decimalSymbolTo">Новый вид символа десятичного разделителя.</param>
		public static void CorrectExpressionTerms(ref Term[] value, char decimalSymbolFrom, char decimalSymbolTo) {
			for (int i = value.Length - 1; i >= 0; i--) {
				// Do not translate string
				if (value[i].Text[0] != '"') { value[i].Text = value[i].Text.Replace(decimalSymbolFrom, decimalSymbolTo); }
			}
		}
		#endregion
		#region Nested Converter class
		// Converter to postfix notation
		private sealed partial class PostfixConverter : Conversion<Term> {
			public PostfixConverter() { }
			protected override Term CreateOperand(ref string value) { return new Term(value, TermType.Operand, 0); }
			protected override Term CreateOperator(ref string value, int child) { return new Term(value, TermType.Operator, child); }
			protected override Term CreateFunction(ref string value) { return new Term(value, TermType.Function, 1); }
			protected override Term CreateBracket(ref string value) { return new Term(value, TermType.Bracket, 1); }
			protected override void PushFromStack(Term last) { if (last.Text != Brackets.LeftInvisible) { this.result.Push(last); } }
			protected override int PushFromStack(Term last, Term prev) {
				if (last.Type == TermType.Bracket && prev.Type == TermType.Function) { prev.ChildCount = this.argumentCounts.Pop(); }
				return MathMethods.Priority(prev.Text);
			}
		}
		#endregion
		#region Nested ConverterString class
		// Converter to user-like string
		private sealed partial class StringConverter {
			/// <summary>
			/// Класс содержащий данные о обрабатываемом символе или строке символов.
			/// </summary>
			internal sealed class Item {
				/// <summary>
				/// Количество детей.
				/// </summary>
				public int ChildCount;
				/// <summary>
				/// Является ли первый символ последовательности буквой.
				/// </summary>
				public bool IsWord;
				/// <summary>
				/// Символ оператора из последовательности.
				/// </summary>
				public string Operator;
				/// <summary>
				/// Операнд из последовательности.
				/// </summary>
				public string Operand;
				/// <summary>
				/// Создание элемента без выбранных параметров со значением <paramref name="value"/>.
				/// </summary>
				/// <param name="value">Значение атрибута Operator.</param>
				public Item(string value) {
					Operator = value;
					IsWord = false;
					ChildCount = 0;
				}
				/// <summary>
				/// Создание элемента с значениями по умолчанию и параметрами <paramref name="value"/>, <paramref name="isWord"/> и <paramref name="operand"/>.
				/// </summary>
				/// <param name="value">Значение для Operator.</param>
				/// <param name="isWord">Значение для IsWord.</param>
				/// <param name="operand">Значение для Operand.</param>
				public Item(string value, bool isWord, string operand) {
					Operator = value;
					IsWord = isWord;
					Operand = operand;
					ChildCount++;
				}
			}
			/// <summary>
			/// Массив элементов для ToString.
			/// </summary>
			private Item[] items;
			/// <summary>
			/// Длина массива <see cref="items"/>.
			/// </summary>
			private int length;

			public StringConverter() { }
		}
		#endregion
	}
}
