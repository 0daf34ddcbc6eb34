#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace TalviMex.Manager
{
	/// <summary>
	/// Класс, определенного в документе определения.
	/// </summary>
	public class Definition
	{
		/// <summary>
		/// Конструктор Definition для копирования.
		/// </summary>
		/// <param name="value">Значение определения.</param>
		public Definition(Definition value) {
			this.Name = value.Name;
			this.Answer = value.Answer;
			this.Variables = value.Variables;
			this.Undefined = value.Undefined;
			this.IsInUse = value.IsInUse;
		}
		/// <summary>
		/// Конструктор для создания нового определения <see cref="Definition"/>.
		/// </summary>
		/// <param name="name">Имя определения.</param>
		/// <param name="answer">Выражение определения.</param>
		/// <param name="variables">Параметры определения.</param>
		public Definition(string name, Term[] answer, Term[] variables) {
			this.Name = name;
			this.Answer = answer;
			this.Variables = variables;
			if (answer == null) this.Undefined = new Term[0];
			else this.Undefined = getUndefinedVariables(answer);
			this.IsInUse = false;
		}
		#region Properties
		#region Name
		private string _Name;
		/// <summary>
		/// Имя определения.
		/// </summary>
		public string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		#endregion
		#region Answer
		private Term[] _Answer;
		/// <summary>
		/// Ответ на определение (если это функция, то выражение).
		/// </summary>
		public Term[] Answer {
			get { return _Answer; }
			set { _Answer = value; }
		}
		#endregion
		#region Variables
		private Term[] _Variables;
		/// <summary>
		/// Аргументы на определение (пустой массив если это обычное определение).
		/// </summary>
		public Term[] Variables {
			get { return _Variables; }
			set { _Variables = value; }
		}
		#endregion
		#region Undefined
		private Term[] _Undefined;
		/// <summary>
		/// Не определенные переменные в определении <see cref="Answer"/>.
		/// </summary>
		public Term[] Undefined {
			get { return _Undefined; }
			set { _Undefined = value; }
		}
		#endregion
		#region IsFunction
		/// <summary>
		/// Функция ли определение (<see cref="Variables"/> не пустой).
		/// </summary>
		public bool IsFunction { get { return Variables != null && Variables.Length > 0; } }
		#endregion
		#region IsTerminator
		/// <summary>
		/// Определение term? (is terminator?) <see cref="Answer"/> == <see langword="null"/>
		/// </summary>
		public bool IsTerminator { get { return Answer == null; } }
		#endregion
		#region IsInUse
		private bool _IsInUse;
		/// <summary>
		/// Определение используется в документе.
		/// Является ответом на другое определение.
		/// </summary>
		public bool IsInUse {
			get { return _IsInUse; }
			set { _IsInUse = value; }
		}
		#endregion
		#endregion
		#region МетодыТермов
		/// <summary>
		/// Определение не проинициализированных переменных в выражении с типом term.
		/// </summary>
		/// <param name="equation">Выражение для поиска.</param>
		/// <returns>Массив не проинициализированных переменных.</returns>
		private static Term[] getUndefinedVariables(Term[] equation) {
			List<Term> preresult = new List<Term>();
			for (int i = equation.Length - 1; i >= 0; i--) {
				//Если это терм переменная или функция
				if (equation[i].Type == TermType.Function || equation[i].Type == TermType.Operand) {
					//и она не начинается с цифры или десятичного разделителя и ещё не найдена
					if (!char.IsDigit(equation[i].Text[0]) && equation[i].Text[0] != GlobalParams.DecimalSymbol && !preresult.Contains(equation[i])) {
						//то запихиваем её в лист из не проинициализированных переменных
						preresult.Add(new Term(equation[i]));
					}
				}
			}
			return preresult.ToArray();
		}
		#endregion
		/// <summary>
		/// Приведение определения в строковый тип.
		/// </summary>
		/// <returns>Строковый вид определения.</returns>
		public override string ToString() {
			string result = Name;
			if (IsFunction) {
				result += Brackets.LeftVisible;
				for (int i = 0; i < Variables.Length; i++) { result += Variables[i].ToString(); }
				result += Brackets.RightVisible;
			}
			if (!IsTerminator) {
				result += Operators.Definition + Converter.ToStringStandard(Answer);
			}
			if (IsInUse) {
				result += SRes.Marker;
			}
			return result;
		}
	}
}
