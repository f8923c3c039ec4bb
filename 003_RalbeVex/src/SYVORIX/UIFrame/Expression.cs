/*
 * Holds one double, fixed by the constructor and readable only through Value, so a result cannot
 * change after evaluation.
 */
namespace SYVORIX.UIFrame
{
    /// <summary>
    /// The result of ExpressionParser.EvaluateExpression.
    /// </summary>
    public class Expression
    {
        private readonly double _value;

        public Expression(double value)
        {
            _value = value;
        }

        public double Value
        {
            get { return _value; }
        }
    }
}
