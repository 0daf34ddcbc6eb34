using System;

using TalviMex.Manager;

namespace TalviMex.Math.Numeric
{
    /// <summary>
    /// <c>VariableNotDefinedException</c> is an <c>Exception</c> that is thrown when a variable
    /// doesn't have a value
    /// </summary>
    public class VariableNotDefinedException : EvaluationException
    {
        public string Variable;

        public VariableNotDefinedException(string Variable, Exception InnerException)
            : base(Errors.NotDefined, InnerException, Variable + GetErrorText(Errors.NotDefined))
        { this.Variable = Variable; }
    }
}
