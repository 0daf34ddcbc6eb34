using System;

namespace TalviMex.Manager
{
	/// <summary>
	/// Класс для обработки выражения.
	/// </summary>
	public class Expression
	{
		/// <summary>
		/// Конструктор <see cref="Expression"/> с параметрами по умолчанию.
		/// </summary>
		public Expression() { }

		#region СтатическиеМетоды
		#region Split
		/// <summary>
		/// Разбиение списка термов выражения по аргументам.
		/// </summary>
		/// <param name="values">Массив термов выражения.</param>
		/// <param name="index">Элемент для разделения.</param>
		/// <returns>Массив аргументов <paramref name="index"/></returns>
		public static Term[][] Split(Term[] values, int index) {
			int globalrev; //for Merge
			return Split(values, index, out globalrev);
		}

		/// <summary>
		/// Разбиение списка термов выражения по аргументам.
		/// </summary>
		/// <param name="values">Массив термов выражения.</param>
		/// <param name="index">Элемент для разделения.</param>
		/// <param name="globalrev">Вычисляет количество удаленных вхождений.</param>
		/// <returns>Массив аргументов <paramref name="index"/></returns>
		public static Term[][] Split(Term[] values, int index, out int globalrev) { return Split(values, index, out globalrev, 0); }

		/// <summary>
		/// Разбиение списка термов выражения по аргументам.
		/// </summary>
		/// <param name="values">Массив термов выражения.</param>
		/// <param name="index">Элемент для разделения.</param>
		/// <param name="globalrev">Вычисляет количество удаленных вхождений.</param>
		/// <param name="argsToReturn">Количество возвращаемых аргументов, 0 - все.</param>
		/// <returns>Массив аргументов <paramref name="index"/></returns>
		public static Term[][] Split(Term[] values, int index, out int globalrev, int argsToReturn) {
			globalrev = 0;
			int child = argsToReturn > 0 ? argsToReturn : values[index].ChildCount;
			int count = child - 1;
			int arg = count;
			// Find the previous index
			int prev = index - 1;
			// Splited array of the elements
			Term[][] result = new Term[child][];
			// Find the element which ChildCount equals need value
			for (int i = index - 1; i >= 0 && child > 0; i--) {
				// If it is a new child argument
				child += values[i].ChildCount - 1;
				// If this the requested child argument
				if (child == count) {
					result[arg] = new Term[prev - i + 1];
					// Load an index into the result
					for (int j = i, k = 0; j <= prev; j++, k++, globalrev++) { result[arg][k] = values[j]; }
					// Recalculate values
					count--;
					arg--;
					prev = i - 1;
				}
			}


			return result;
		}

		/// <summary>
		/// Разбиение списка термов выражения по аргументам.
		/// </summary>
		/// <param name="values">Массив термов выражения.</param>
		/// <param name="index">Элемент для разделения.</param>
		/// <param name="argToReturn">Номер возвращаемого аргумента.</param>
		/// <returns>Аргумент <paramref name="argToReturn"/> элемента <paramref name="index"/></returns>
		public static Term[] SplitSingle(Term[] values, int index, int argToReturn) {
			int child = values[index].ChildCount;
			int count = child - 1;
			int arg = count;
			// Find the previous index
			int prev = index - 1;
			// Splited array of the elements
			Term[] result = null;
			// Find the element which ChildCount equals need value
			for (int i = index - 1; i >= 0 && child > 0; i--) {
				// If it is a new child argument
				child += values[i].ChildCount - 1;
				// If this the requested child argument
				if (child == count) {
					if (arg == argToReturn) {
						result = new Term[prev - i + 1];
						// Load an index into the result
						for (int j = i, k = 0; j <= prev; j++, k++) { result[k] = values[j]; }
						break;
					}
					else {
						// Recalculate values
						count--;
						arg--;
						prev = i - 1;
					}
				}
			}
			return result;
		}
		#endregion

		#region Merge
		/// <summary>
		/// Объединение поля массива и вставляемого массива.
		/// </summary>
		/// <param name="source">Исходный массив.</param>
		/// <param name="insert">Вставленный массив.</param>
		/// <param name="position">Позиция вставки.</param>
		/// <returns>Полученное выражение.</returns>
		public static Term[] Merge(Term[] source, Term[] insert, int position) { return Merge(source, insert, position, 0); }

		/// <summary>
		/// Объединение поля массива и вставляемого массива.
		/// </summary>
		/// <param name="source">Исходный массив.</param>
		/// <param name="insert">Вставленный массив.</param>
		/// <param name="position">Позиция вставки.</param>
		/// <param name="globalrev">Удаляет количеств элементов.</param>
		/// <returns>Полученное выражение.</returns>
		public static Term[] Merge(Term[] source, Term[] insert, int position, int globalrev) {
			Term[] result = new Term[source.Length + insert.Length - 1 - globalrev];
			int i = 0;
			for (i = 0; i < position - globalrev; i++) { result[i] = source[i]; }
			for (int j = 0; j < insert.Length; j++, i++) { result[i] = insert[j]; }
			for (int j = position + 1; i < result.Length; j++, i++) { result[i] = source[j]; }
			return result;
		}
		#endregion

		/// <summary>
		/// Поиск выражения в поле выражений.
		/// </summary>
		/// <param name="source">Поле для поиска.</param>
		/// <param name="values">Строка для поиска.</param>
		/// <returns>Позиция вхождения строки.</returns>
		public static int IndexOf(Term[] source, Term[] values) { int searchIndex; return IndexOf(source, values, out searchIndex); }

		/// <summary>
		/// Поиск выражения в поле выражений.
		/// </summary>
		/// <param name="source">Поле для поиска.</param>
		/// <param name="values">Строка для поиска.</param>
		/// <param name="searchIndex">Индекс найденного вхождения </param>
		/// <returns>Позиция вхождения строки.</returns>
		public static int IndexOf(Term[] source, Term[] values, out int searchIndex) {
			for (var i = 0; i < source.Length; i++) {
				for (var j = 0; j < values.Length; j++) {
					if (source[i] == values[j]) {
						searchIndex = j;
						return i;
					}
				}
			}
			searchIndex = -1;
			return -1;
		}

		/// <summary>
		/// Возвращает поле термов из другого массива начиная с определенного места размером <paramref name="count"/>.
		/// </summary>
		/// <param name="source">Исходный массив.</param>
		/// <param name="startIndex">Индекс начала извлечения значений.</param>
		/// <param name="count">Размер получаемого массива.</param>
		/// <returns>Возвращает массив термов.</returns>
		public static Term[] SubTerms(Term[] source, int startIndex, int count) {
			Term[] result = new Term[count];
			for (int i = startIndex, k = 0; i < System.Math.Min(startIndex + count, source.Length); i++, k++) { result[k] = source[i]; }
			return result;
		}
		#region Check Definition
		/// <summary>
		/// Проверка выражения на правильное определение.
		/// </summary>
		/// <param name="leftPart">Левое выражение.</param>
		/// <returns>Если элемент правильный, то -1 или индекс ошибки.</returns>
		public static int CheckDefinition(Term[] leftPart) { Term[][] s; Term[] y; return CheckDefinition(leftPart, out s, out y); }

		/// <summary>
		/// Проверка выражения на правильное определение.
		/// </summary>
		/// <param name="leftPart">Левое выражение.</param>
		/// <param name="arguments">Аргументы.</param>
		/// <param name="variables">Переменные.</param>
		/// <returns>Если элемент правильный, то -1 или индекс ошибки.</returns>
		public static int CheckDefinition(Term[] leftPart, out Term[][] arguments, out Term[] variables) {
			// Считываем аргументы после
			arguments = Split(leftPart, leftPart.Length - 1);


			if (leftPart[leftPart.Length - 1].Text == Functions.El) { // check if matrix element
				if (leftPart[leftPart.Length - 1].ChildCount == 2 || leftPart[leftPart.Length - 1].ChildCount == 3) {
					variables = new Term[0];
					return -1;
				}
			}

			variables = new Term[leftPart[leftPart.Length - 1].ChildCount];
			// Проверяем присваиваемые переменные?
			for (int i = 0; i < arguments.Length; i++) {
				if (arguments[i][arguments[i].Length - 1].Type == TermType.Function) {
					if (arguments[i][arguments[i].Length - 1].ChildCount == 1 && char.IsDigit(arguments[i][0].Text[0])) { variables[i] = new Term(arguments[i][arguments[i].Length - 1].Text, arguments[i][arguments[i].Length - 1].Type, Convert.ToInt32(arguments[i][0].Text)); }
					else { variables[i] = arguments[i][arguments[i].Length - 1]; }
				}
				else if (arguments[i][arguments[i].Length - 1].Type == TermType.Operand) { if (!char.IsDigit(arguments[i][0].Text[0])) { variables[i] = arguments[i][0]; } else { return i; } } else { return i; }
			}
			return variables.Length;
		}
		#endregion
		#region Generates expressions for definition saves
		/// <summary>
		/// Генератор выражения для сохранения определения.
		/// </summary>
		/// <param name="name">Имя определения.</param>
		/// <param name="variables">Переменные.</param>
		/// <param name="answer">Ответ.</param>
		/// <returns>Список термов выражения определения.</returns>
		public static System.Collections.Generic.List<Term> GeneratesDefinitionExpression(string name, Term[] variables, Term[] answer) {
			System.Collections.Generic.List<Term> expression = new System.Collections.Generic.List<Term>();
			// Generate variable part only if it is need
			if (variables != null && variables.Length > 0 && variables[0] != null) {
				for (int i = 0; i < variables.Length; i++) {
					if (variables[i].Type == TermType.Operand) { expression.Add(new Term(variables[i].Text, TermType.Operand, 0)); }
					else {
						expression.Add(new Term(variables[i].ChildCount.ToString(), TermType.Operand, 0));
						expression.Add(new Term(variables[i].Text, TermType.Function, 1));
					}
				}
				expression.Add(new Term(name, TermType.Function, variables.Length));
			}
			else { expression.Add(new Term(name, TermType.Operand, 0)); }
			for (int i = 0; i < answer.Length; i++) { expression.Add(new Term(answer[i])); }
			if (answer.Length > 0) { expression.Add(new Term(Operators.Definition, TermType.Operator, 2)); }
			return expression;
		}
		#endregion
		#endregion
	}
}
