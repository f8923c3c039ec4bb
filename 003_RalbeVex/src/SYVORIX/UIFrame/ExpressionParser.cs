/*
 * Evaluates by recursive descent: EvaluateExpression resets the state and calls ParseSum, which
 * calls ParseProduct for each term, which calls ParseFactor for each factor; a parenthesis starts
 * over at ParseSum. All of them share text and pos, the index of the next unread character, so
 * each evaluation overwrites the state of the one before.
 */
using System;
using System.Globalization;

namespace SYVORIX.UIFrame
{
    /// <summary>
    /// Evaluates arithmetic on numbers: + - * /, unary signs and parentheses, with * and / binding
    /// tighter than + and -, left to right: "1080/2-(3+1)*2" gives 532. Spaces are ignored. Any
    /// other character, or an unbalanced parenthesis, throws a FormatException.
    /// </summary>
    public class ExpressionParser
    {
        string text;
        int pos;

        public Expression EvaluateExpression(string expression)
        {
            text = expression;
            pos = 0;
            double value = ParseSum();
            SkipSpaces();
            // ParseSum stops at the first character it cannot use, so anything left over is bad
            // input: "2 3" reads 2, then throws at the '3'.
            if (pos < text.Length)
            {
                throw Error("unexpected '" + text[pos] + "'");
            }
            return new Expression(value);
        }

        double ParseSum()
        {
            double value = ParseProduct();
            // Looping here, instead of recursing on the right, keeps the operators
            // left-associative: "10-2-3" gives (10-2)-3 = 5.
            while (true)
            {
                SkipSpaces();
                if (Accept('+'))
                {
                    value += ParseProduct();
                }
                else if (Accept('-'))
                {
                    value -= ParseProduct();
                }
                else
                {
                    return value;
                }
            }
        }

        double ParseProduct()
        {
            double value = ParseFactor();
            while (true)
            {
                SkipSpaces();
                if (Accept('*'))
                {
                    value *= ParseFactor();
                }
                else if (Accept('/'))
                {
                    // This is plain double division, so "1/0" gives Infinity and "0/0" gives NaN,
                    // not an error.
                    value /= ParseFactor();
                }
                else
                {
                    return value;
                }
            }
        }

        double ParseFactor()
        {
            SkipSpaces();
            // Signs recurse, so they stack and bind tighter than * and /: "--3" gives 3, and
            // "-2*3" reads -2 first.
            if (Accept('+'))
            {
                return ParseFactor();
            }
            if (Accept('-'))
            {
                return -ParseFactor();
            }
            if (Accept('('))
            {
                double value = ParseSum();
                SkipSpaces();
                if (!Accept(')'))
                {
                    throw Error("')' expected");
                }
                return value;
            }

            int start = pos;
            while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
            {
                pos++;
            }
            // An exponent, as a float written out may have: "1E-05".
            if (pos > start && pos < text.Length && (text[pos] == 'e' || text[pos] == 'E'))
            {
                // An 'e' with no digits after it, as in "2e", is still taken here; TryParse then
                // rejects the text and the call throws.
                pos++;
                if (pos < text.Length && (text[pos] == '+' || text[pos] == '-'))
                {
                    pos++;
                }
                while (pos < text.Length && char.IsDigit(text[pos]))
                {
                    pos++;
                }
            }
            double number;
            // InvariantCulture keeps '.' as the decimal point whatever the device's culture;
            // "1.2.3" passes the scan above but fails here.
            if (pos == start || !double.TryParse(text.Substring(start, pos - start), NumberStyles.Float,
                CultureInfo.InvariantCulture, out number))
            {
                // At the end of the text there is no character to name: "3+" ends in ParseFactor
                // and reports "number expected".
                throw Error(pos < text.Length ? "unexpected '" + text[pos] + "'" : "number expected");
            }
            return number;
        }

        bool Accept(char c)
        {
            if (pos < text.Length && text[pos] == c)
            {
                pos++;
                return true;
            }
            return false;
        }

        void SkipSpaces()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
        }

        Exception Error(string what)
        {
            return new FormatException("Expression \"" + text + "\": " + what + " at " + pos + ".");
        }
    }
}
