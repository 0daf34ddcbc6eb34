#region Using directives

using System;

#endregion

namespace TalviMex.Manager {
	/// <summary>
	/// Ошибка во время подсчета выражения.
	/// Ссылается на конкретную <see cref="Errors"/>.
	/// </summary>
	public class EvaluationException : Exception {
		/// <summary>
		/// Конструктор до <see cref="Exception"/> для <see cref="EvaluationException"/>.
		/// </summary>
		/// <param name="ErrorId">Id ошибки</param>
		public EvaluationException(Errors ErrorId) : this(ErrorId, null) { }

		/// <summary>
		/// Конструктор о <see cref="Exception"/> для <see cref="EvaluationException"/>.
		/// </summary>
		/// <param name="ErrorId">Id ошибки</param>
		/// <param name="InnerException">Любое исключение, приведшее к ошибке</param>
		public EvaluationException(Errors ErrorId, Exception InnerException) : this(ErrorId, InnerException, GetErrorText(ErrorId)) { }

		/// <summary>
		/// Конструктор о <see cref="Exception"/> для <see cref="EvaluationException"/>.
		/// </summary>
		/// <param name="ErrorId">Id ошибки</param>
		/// <param name="InnerException">Любое исключение, приведшее к ошибке</param>
		/// <param name="Message">Описание ошибки</param>
		public EvaluationException(Errors ErrorId, Exception InnerException, string Message) : base(Message, InnerException) {
			this.ErrorId = ErrorId;
		}

		/// <summary>
		/// Вычисление текста ошибки по <see cref="Errors"/>
		/// </summary>
		/// <param name="inc">Значение ошибки</param>
		public static String GetErrorText(Errors inc) {
			if (inc == Errors.NoError) { return String.Empty; }
			return GlobalParams.StringsErrors[(int)inc];
		}

		/// <summary>
		/// Вычисление <see cref="Errors"/> по <see cref="EvaluationException"/>
		/// </summary>
		/// <param name="e">Сама ошибка</param>
		public static Errors GetErrorId(Exception e) {
			if (!(e is EvaluationException)) { return Errors.CriticalError; }
			return ((EvaluationException)e).ErrorId;
		}

		/// <summary>
		/// Id самой ошибки
		/// </summary>
		public Errors ErrorId;
	}
}
