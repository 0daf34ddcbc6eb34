#region Using directives

using System;
using System.Collections.Generic;

#endregion

namespace TalviMex.Manager
{
	/// <summary>
	/// Шаблон класса для перевода выражения в обратную польскую запись.
	/// </summary>
	/// <typeparam name="T">Тип для преобразования.</typeparam>
	public partial class Conversion<T>
	{
		/// <summary>
		/// Создание экземпляра класса Conversion.
		/// </summary>
		public Conversion() { }

		#region Protected fields
		/// <summary>
		/// Счетчик аргументов в функции (если требуется).
		/// </summary>
		protected Stack<int> argumentCounts;
		/// <summary>
		/// Конечный стек преобразованного списка.
		/// </summary>
		protected Stack<T> result;
		#endregion
		#region Private fields
		/// <summary>
		/// Стек символов в преобразованном списке.
		/// </summary>
		private Stack<T> operatorStack;
		/// <summary>
		/// Приоритет последнего оператора или число.
		/// </summary>
		private int lastPriority;
		#endregion
		#region Private methods
		/// <summary>
		/// Проталкивание элементов со стека в конечный список, с проверками.
		/// </summary>
		private void popOperator() {
			T last = this.operatorStack.Pop();
			if (this.operatorStack.Count > 0) { lastPriority = this.PushFromStack(last, this.operatorStack.Peek()); }
			else { lastPriority = 0; }
			this.PushFromStack(last);
		}
		#endregion
		#region Общий метод для всех таких классов
		/// <summary>
		/// Перевод выражения в обратную польскую запись.
		/// </summary>
		/// <param name="value">Выражение в обычной форме.</param>
		/// <returns>Стек элементов в обратной польской записи.</returns>
		public Stack<T> ToPostfix(ref string value) {
			// Если нет выражения, то и делать нечего
			if (value == string.Empty) { value = Symbols.EmptyOperand; }
			this.lastPriority = 0;
			// Выделение памяти
			this.operatorStack = new Stack<T>(); this.argumentCounts = new Stack<int>(); this.result = new Stack<T>();
			// "Ссылки" на последние символы для определения унарных операторов
			string prev = Symbols.EmptyOperand;
			string s = Symbols.EmptyOperand;
			// Проверяем символы выражения
			char ch1 = value[0];
			// Был ли предыдущий символ частью операнда
			bool wasOperand = false;
			// Является ли текущий символ частью операнда
			bool isOperand = false;
			// Проверяем, является ли первый символ частью операнда
			bool nextIsOperand = MathMethods.IsParam(ref ch1);
			bool quotes = false;
			int i = 0;
			// Приоритет предыдущего обработанного элемента
			int oldLevel = 0;
			// Начало текущего операнда
			int start = 0;
			int len = value.Length;
			while (i < len) {
				if (ch1 == '"') { quotes = !quotes; }
				isOperand = quotes ? true : nextIsOperand; // был найден операнд, либо строка в кавычках обрабатывается целиком
				if (!isOperand) { s = ch1.ToString(); }
				// Setting next element
				ch1 = len - 1 > i ? value[i + 1] : ' ';
				nextIsOperand = quotes || MathMethods.IsParam(ref ch1);
				if (isOperand) {
					if (isOperand != wasOperand) { start = i; }
					if (nextIsOperand) {
						i++;
						wasOperand = isOperand;
						continue;
					}
					// Если выражение (операнд) закончился, то приступаем к формированию выходного списка
					s = value.Substring(start, i - start + 1);
				}
				// Получаем приоритет обрабатываемого выражения (0 в случае скобяточек)
				int priority = MathMethods.Priority(s);
				if (priority == 0) {
					// Если это скобяточки, то проталкиваем их в стек (до проверки приоритетов)
					if (s == Brackets.LeftVisible || s == Brackets.LeftInvisible) { this.operatorStack.Push(this.CreateBracket(ref s)); this.lastPriority = MathMethods.Priority(s); }
					else if (s == Brackets.RightVisible || s == Brackets.RightInvisible) {
						// Если это конец скобяточек, то выгружаем стек в выходной список
						while (this.lastPriority > 1) { this.popOperator(); }
						this.popOperator();
					}
					else if (s == GlobalParams.ArgumentsSeparator.ToString()) {
						// То же для аргументов функции, если есть еще аргумент
						argumentCounts.Push(argumentCounts.Pop() + 1);
						while (this.lastPriority > 0) { this.popOperator(); }
					}
				}
				else if (priority < 12) {
					bool isUnary;
					// Первый оператор всегда унарный
					if (i == 0) { isUnary = true; }
					// После операнда, оператора или закрывающей скобяточки
					else if (oldLevel != 0 || prev == Brackets.RightInvisible || prev == Brackets.RightVisible) {
						// После оператора - унарный (кроме оператора аргумента)
						if (oldLevel > 0 && oldLevel < 12) { isUnary = prev != Functions.Arg; }
						else { isUnary = false; }
					}
					else { isUnary = true; }
					// Если это не унарный оператор
					if (!isUnary) {
						// Записываем в конечный список всю последовательность операторов с приоритетом больше текущего (проталкиваем со стека)
						while (this.lastPriority >= priority) { this.popOperator(); }
					}
					// Заталкиваем обрабатываемый оператор в стек
					this.operatorStack.Push(this.CreateOperator(ref s, !isUnary && s != Functions.Arg ? 2 : 1)); // Если аргумент функции, то только 1 аргумент, unary только 1 аргумент
					// Присваиваем приоритет текущего оператора
					this.lastPriority = MathMethods.Priority(s);
				}
				else if (ch1 == Brackets.LeftVisible[0] || ch1 == Brackets.LeftInvisible[0]) {
					// Функция: её аргументы заключаются в особые скобяточки
					ch1 = Brackets.LeftInvisible[0];
					argumentCounts.Push(1);
					while (this.lastPriority >= priority) { this.popOperator(); }
					this.operatorStack.Push(this.CreateFunction(ref s));
					this.lastPriority = MathMethods.Priority(s);
				}
				else {
					// Операнд сразу попадает в конечный список
					this.result.Push(this.CreateOperand(ref s));
				}
				oldLevel = priority;
				prev = s;
				i++;
				wasOperand = isOperand;
			}
			// Проверяем есть ли ошибки в выражении
			if (quotes) { throw new Exception(); }
			// Выгружаем всю операторную часть из стека
			while (this.operatorStack.Count > 0) { this.popOperator(); }
			// Возвращаем конечный результат
			return result;
		}
		#endregion
	}
}
