/*
 * Turns a template into a tree of nodes once, then renders that tree against the data. ParseBlock
 * scans the text, hands each '$' to ParseReference and each '#' to ReadDirective, and returns the
 * closing directive word so that ParseForeach and ParseIf can check their pairing. Conditions and
 * method arguments are compiled into Expression delegates that capture their operands and run only
 * at render time. Rendering walks the tree with a chain of Scope objects, one extra link per loop
 * item, and resolves members through reflection with case-insensitive names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Pelvirio.ApplicationFramework.Shared.Templating
{
    /// <summary>
    /// Renders the customers' Velocity-style templates against a dictionary of objects:
    /// $x, $!x, ${x}, $!{x}, property paths and method calls ($a.B.ToString("ddMMM")),
    /// #foreach($v in $list)...#end and #if(...)#elseif(...)#else...#end with !, &amp;&amp;, ||,
    /// ==, !=, &lt;, &gt;, &lt;=, &gt;=. A reference that cannot be resolved is written as typed,
    /// unless it is quiet ($!), which writes nothing.
    /// </summary>
    public static class TemplateGenerator
    {
        public static string Generate(IDictionary<string, object> data, string template)
        {
            // A null or empty template returns an empty string before the data is looked at.
            if (string.IsNullOrEmpty(template)) return string.Empty;

            int pos = 0;
            var root = new Block();
            // A non-null result means a closing word at top level with no opener, e.g. "a#end"
            // returns "end" and throws.
            string end = ParseBlock(template, ref pos, root);
            if (end != null) throw new FormatException("Unexpected #" + end + " in template");

            var output = new StringBuilder();
            // Null data becomes an empty dictionary, so every root lookup fails and each reference
            // is written as typed unless it is quiet.
            root.Render(output, new Scope(data ?? new Dictionary<string, object>(), null));
            return output.ToString();
        }

        #region Parsing

        /// <summary>
        /// Reads nodes into block until #else, #elseif or #end (returned, position after it) or the end of the text (null).
        /// </summary>
        private static string ParseBlock(string t, ref int pos, Block block)
        {
            var text = new StringBuilder();
            while (pos < t.Length)
            {
                char c = t[pos];
                // When ParseReference returns null, pos goes back to the '$' and the character is
                // kept as text, e.g. "$5" or "$ " stay literal.
                if (c == '$')
                {
                    int start = pos;
                    var reference = ParseReference(t, ref pos);
                    if (reference != null)
                    {
                        Flush(text, block);
                        // The exact source slice is kept so that an unresolved, non-quiet
                        // reference is written back unchanged, e.g. "${name.First}".
                        reference.Text = t.Substring(start, pos - start);
                        block.Nodes.Add(reference);
                        continue;
                    }
                    pos = start;
                }
                else if (c == '#')
                {
                    // A '#' that starts no known directive falls through and is appended as
                    // ordinary text.
                    string directive = ReadDirective(t, pos);
                    if (directive != null)
                    {
                        Flush(text, block);
                        pos += directive.Length + 1;
                        // Only end and else have braced forms; "#{end}" and "#{else}" are read as
                        // "end" and "else" once their braces are consumed.
                        if (directive == "{end}" || directive == "{else}") directive = directive.Trim('{', '}');
                        switch (directive)
                        {
                            case "end":
                            case "else":
                            case "elseif":
                                // The closing word goes back to the caller, which decides whether
                                // it was expected there.
                                return directive;
                            case "foreach":
                                block.Nodes.Add(ParseForeach(t, ref pos));
                                continue;
                            case "if":
                                block.Nodes.Add(ParseIf(t, ref pos));
                                continue;
                        }
                    }
                }
                text.Append(c);
                pos++;
            }
            Flush(text, block);
            return null;
        }

        private static readonly string[] Directives = { "foreach", "elseif", "else", "end", "if", "{end}", "{else}" };

        private static string ReadDirective(string t, int pos)
        {
            foreach (var d in Directives)
            {
                if (string.CompareOrdinal(t, pos + 1, d, 0, d.Length) != 0) continue;
                int after = pos + 1 + d.Length;
                // "#endif" or "#ifdef" are text; "#if(" and "#end " are directives.
                if (after < t.Length && char.IsLetterOrDigit(t[after]) && !d.EndsWith("}")) continue;
                return d;
            }
            return null;
        }

        private static Node ParseForeach(string t, ref int pos)
        {
            // ReadParenthesised leaves pos after ')', so the body starts directly after the
            // header.
            string header = ReadParenthesised(t, ref pos);
            // " in " needs a space on both sides; "($a in$list)" throws.
            int inAt = header.IndexOf(" in ", StringComparison.Ordinal);
            if (inAt < 0) throw new FormatException("#foreach needs ($item in $list): " + header);
            string variable = header.Substring(0, inAt).Trim().TrimStart('$');
            int p = 0;
            string listText = header.Substring(inAt + 4).Trim();
            // ParseExpression must consume the whole list text, so anything after the list
            // expression throws.
            var node = new ForeachNode { Variable = variable, List = ParseExpression(listText, ref p) };
            string end = ParseBlock(t, ref pos, node.Body);
            // A #else or #elseif directly inside a foreach body returns that word here and throws.
            if (end != "end") throw new FormatException("#foreach without #end");
            return node;
        }

        private static Node ParseIf(string t, ref int pos)
        {
            var node = new IfNode();
            string condition = ReadParenthesised(t, ref pos);
            while (true)
            {
                int p = 0;
                var branch = new Block();
                // Each condition is parsed on its own with a fresh index p into the condition
                // string.
                node.Branches.Add(Tuple.Create(ParseExpression(condition, ref p), branch));
                string end = ParseBlock(t, ref pos, branch);
                // Each #elseif adds another branch; its condition comes from the parentheses right
                // after the directive.
                if (end == "elseif")
                {
                    condition = ReadParenthesised(t, ref pos);
                    continue;
                }
                if (end == "else")
                {
                    node.Else = new Block();
                    // The else block must end with #end; a further #else or #elseif after it
                    // returns a different word and throws below.
                    end = ParseBlock(t, ref pos, node.Else);
                }
                if (end != "end") throw new FormatException("#if without #end");
                return node;
            }
        }

        /// <summary>
        /// Reads "( ... )" (spaces before it allowed) and returns the inside, skipping quoted text.
        /// </summary>
        private static string ReadParenthesised(string t, ref int pos)
        {
            while (pos < t.Length && t[pos] == ' ') pos++;
            // Only plain spaces may stand before '('; a tab or line break there throws.
            if (pos >= t.Length || t[pos] != '(') throw new FormatException("Directive without '(' at " + pos);
            int depth = 0, start = pos + 1;
            char quote = '\0';
            // The scan starts on the '(' itself, so depth is 1 after the first step; brackets
            // inside quotes are skipped, e.g. "($x == ')')" yields "$x == ')'".
            for (; pos < t.Length; pos++)
            {
                char c = t[pos];
                if (quote != '\0') { if (c == quote) quote = '\0'; continue; }
                if (c == '"' || c == '\'') quote = c;
                else if (c == '(') depth++;
                else if (c == ')' && --depth == 0)
                {
                    pos++;
                    // pos already stands past ')', so the substring leaves out both brackets.
                    return t.Substring(start, pos - start - 1);
                }
            }
            throw new FormatException("Unclosed '(' in directive");
        }

        /// <summary>
        /// $name, $!name, ${name}, $!{name}, each followed by .Property or .Method(args) parts; null if
        /// the text at pos is not a reference.
        /// </summary>
        private static ReferenceNode ParseReference(string t, ref int pos)
        {
            var node = new ReferenceNode();
            pos++;
            if (pos < t.Length && t[pos] == '!') { node.Quiet = true; pos++; }
            // An opening brace must be matched after the last part, or the whole reference falls
            // back to text.
            bool braced = pos < t.Length && t[pos] == '{';
            if (braced) pos++;
            string name = ReadIdentifier(t, ref pos);
            if (name == null) return null;
            node.Root = name;
            // A dot starts a part only when a letter or underscore follows, so in "$price." the
            // dot stays text and "$x.5" stops after x.
            while (pos + 1 < t.Length && t[pos] == '.' && IsIdentifierStart(t[pos + 1]))
            {
                pos++;
                var part = new Part { Name = ReadIdentifier(t, ref pos) };
                if (pos < t.Length && t[pos] == '(')
                {
                    part.Arguments = new List<Expression>();
                    pos++;
                    SkipSpaces(t, ref pos);
                    while (pos < t.Length && t[pos] != ')')
                    {
                        // Arguments are full expressions: quoted strings, numbers, true, false,
                        // null, references or comparisons. A malformed argument throws a
                        // FormatException instead of turning the reference into text.
                        part.Arguments.Add(ParseOr(t, ref pos));
                        SkipSpaces(t, ref pos);
                        if (pos < t.Length && t[pos] == ',') { pos++; SkipSpaces(t, ref pos); }
                    }
                    // Reaching the end of the text before ')' makes the whole '$' sequence plain
                    // text.
                    if (pos >= t.Length) return null;
                    pos++;
                }
                node.Parts.Add(part);
            }
            if (braced)
            {
                if (pos >= t.Length || t[pos] != '}') return null;
                pos++;
            }
            return node;
        }

        /// <summary>
        /// Identifiers start with a letter or underscore and continue with letters, digits or
        /// underscores.
        /// </summary>
        private static bool IsIdentifierStart(char c) => char.IsLetter(c) || c == '_';

        private static string ReadIdentifier(string t, ref int pos)
        {
            if (pos >= t.Length || !IsIdentifierStart(t[pos])) return null;
            int start = pos;
            while (pos < t.Length && (char.IsLetterOrDigit(t[pos]) || t[pos] == '_')) pos++;
            return t.Substring(start, pos - start);
        }

        private static void SkipSpaces(string t, ref int pos)
        {
            while (pos < t.Length && char.IsWhiteSpace(t[pos])) pos++;
        }

        private static Expression ParseExpression(string t, ref int pos)
        {
            var expression = ParseOr(t, ref pos);
            SkipSpaces(t, ref pos);
            // Anything left over in the condition after a complete expression is an error, e.g.
            // "$a $b".
            if (pos < t.Length) throw new FormatException("Unexpected '" + t.Substring(pos) + "' in (" + t + ")");
            return expression;
        }

        /// <summary>
        /// Precedence from loosest to tightest: ||, then &amp;&amp;, then a single comparison, then
        /// unary.
        /// </summary>
        private static Expression ParseOr(string t, ref int pos)
        {
            var left = ParseAnd(t, ref pos);
            while (Accept(t, ref pos, "||"))
            {
                // Copies into l and r give each new delegate its own operands; capturing left
                // directly would make the delegate call itself.
                var l = left; var r = ParseAnd(t, ref pos);
                left = s => IsTrue(l(s)) || IsTrue(r(s));
            }
            return left;
        }

        private static Expression ParseAnd(string t, ref int pos)
        {
            var left = ParseComparison(t, ref pos);
            while (Accept(t, ref pos, "&&"))
            {
                var l = left; var r = ParseComparison(t, ref pos);
                left = s => IsTrue(l(s)) && IsTrue(r(s));
            }
            return left;
        }

        /// <summary>
        /// Two-character operators are tried first, so "&lt;=" is not read as "&lt;" followed by
        /// "=".
        /// </summary>
        private static readonly string[] Comparisons = { "==", "!=", "<=", ">=", "<", ">" };

        private static Expression ParseComparison(string t, ref int pos)
        {
            var left = ParseUnary(t, ref pos);
            foreach (var op in Comparisons)
            {
                if (!Accept(t, ref pos, op)) continue;
                var right = ParseUnary(t, ref pos);
                // At most one comparison is read, so "1 < 2 < 3" leaves "< 3" unread and
                // ParseExpression throws.
                return s => Compare(op, left(s), right(s));
            }
            return left;
        }

        private static Expression ParseUnary(string t, ref int pos)
        {
            SkipSpaces(t, ref pos);
            // A '!' followed by '=' is left for ParseComparison as "!=".
            if (pos < t.Length && t[pos] == '!' && !(pos + 1 < t.Length && t[pos + 1] == '='))
            {
                pos++;
                var operand = ParseUnary(t, ref pos);
                return s => !IsTrue(operand(s));
            }
            if (Accept(t, ref pos, "("))
            {
                var inner = ParseOr(t, ref pos);
                if (!Accept(t, ref pos, ")")) throw new FormatException("Missing ')' in (" + t + ")");
                return inner;
            }
            if (pos < t.Length && (t[pos] == '"' || t[pos] == '\''))
            {
                char quote = t[pos];
                int close = t.IndexOf(quote, pos + 1);
                if (close < 0) throw new FormatException("Unclosed string in (" + t + ")");
                string literal = t.Substring(pos + 1, close - pos - 1);
                pos = close + 1;
                return s => literal;
            }
            if (pos < t.Length && t[pos] == '$')
            {
                var reference = ParseReference(t, ref pos);
                if (reference == null) throw new FormatException("Bad reference in (" + t + ")");
                return reference.Evaluate;
            }
            int start = pos;
            while (pos < t.Length && (char.IsLetterOrDigit(t[pos]) || t[pos] == '.' || t[pos] == '-')) pos++;
            string word = t.Substring(start, pos - start);
            if (word == "true" || word == "false") { bool b = word == "true"; return s => b; }
            if (word == "null") return s => null;
            if (decimal.TryParse(word, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal number))
            {
                // Whole numbers within int range become int and others decimal: "2.0" gives int 2
                // and "2.5" gives decimal 2.5. Method parameters that are not int then go through
                // ConvertArguments.
                object value = number % 1 == 0 && Math.Abs(number) <= int.MaxValue ? (object)(int)number : number;
                return s => value;
            }
            // Unquoted words other than true, false, null or numbers are errors.
            throw new FormatException("Unexpected '" + word + "' in (" + t + ")");
        }

        private static bool Accept(string t, ref int pos, string token)
        {
            SkipSpaces(t, ref pos);
            if (string.CompareOrdinal(t, pos, token, 0, token.Length) != 0) return false;
            pos += token.Length;
            return true;
        }

        private static void Flush(StringBuilder text, Block block)
        {
            if (text.Length == 0) return;
            string s = text.ToString();
            block.Nodes.Add(new TextNode { Text = s });
            text.Clear();
        }

        #endregion

        #region Evaluation

        private delegate object Expression(Scope scope);

        /// <summary>
        /// The data dictionary with the loop variables set over it.
        /// </summary>
        private class Scope
        {
            private readonly IDictionary<string, object> _values;
            private readonly Scope _outer;

            public Scope(IDictionary<string, object> values, Scope outer)
            {
                _values = values;
                _outer = outer;
            }

            /// <summary>
            /// The inner scope is searched first, so a loop variable hides a data key of the same
            /// name.
            /// </summary>
            public bool TryGet(string name, out object value)
            {
                if (_values.TryGetValue(name, out value)) return true;
                if (_outer != null) return _outer.TryGet(name, out value);
                return false;
            }
        }

        /// <summary>
        /// Only null and false count as false; 0 and "" are true, so "#if($count)" holds even when
        /// count is 0.
        /// </summary>
        private static bool IsTrue(object value) => value != null && !(value is bool b && !b);

        /// <summary>
        /// Two numbers compare as decimals. Two non-null values of any other kind compare as
        /// ordinal strings, so 5 == "5" holds. If only one side is null, order stays null.
        /// </summary>
        private static bool Compare(string op, object left, object right)
        {
            int? order = null;
            if (IsNumber(left) && IsNumber(right))
                order = Convert.ToDecimal(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(right, CultureInfo.InvariantCulture));
            else if (left != null && right != null)
                order = string.CompareOrdinal(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture));

            switch (op)
            {
                // A null order is never equal to 0, so == holds with a null side only when both
                // sides are null.
                case "==": return order == 0 || (left == null && right == null);
                case "!=": return !(order == 0 || (left == null && right == null));
                // Lifted comparisons with a null order are false, so <, >, <= and >= with a null
                // side always yield false.
                case "<": return order < 0;
                case ">": return order > 0;
                case "<=": return order <= 0;
                default: return order >= 0;
            }
        }

        private static bool IsNumber(object value) =>
            value is int || value is long || value is decimal || value is double || value is float || value is short || value is byte;

        private static IEnumerable Items(object value)
        {
            // A dictionary yields its values, not its keys or entries.
            if (value is IDictionary dictionary) return dictionary.Values;
            // A string or a non-enumerable value is looped over as a single item; null gives no
            // iterations.
            if (value is string || !(value is IEnumerable enumerable)) return value == null ? Enumerable.Empty<object>() : new[] { value };
            return enumerable;
        }

        private static object Member(object target, Part part, Scope scope)
        {
            if (part.Arguments == null)
            {
                // A missing key yields null, so a quiet reference writes nothing and a loud one
                // writes its text.
                if (target is IDictionary<string, object> map) return map.TryGetValue(part.Name, out object v) ? v : null;
                if (target is IDictionary dictionary) return dictionary.Contains(part.Name) ? dictionary[part.Name] : null;

                // A property hidden with "new" appears twice; the exact spelling, then the first found, is taken.
                var type = target.GetType();
                var property = type.GetProperties(Members)
                    .Where(p => p.GetIndexParameters().Length == 0 && string.Equals(p.Name, part.Name, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(p => p.Name == part.Name ? 0 : 1).FirstOrDefault();
                if (property != null) return property.GetValue(target);
                var field = type.GetFields(Members).FirstOrDefault(f => string.Equals(f.Name, part.Name, StringComparison.OrdinalIgnoreCase));
                return field?.GetValue(target);
            }

            // Arguments are evaluated once, then the methods with that name and parameter count
            // are tried in turn. For a DateTime, ToString("ddMMM") fails to convert for
            // ToString(IFormatProvider) and goes on to ToString(string).
            var arguments = part.Arguments.Select(a => a(scope)).ToArray();
            foreach (var method in target.GetType().GetMethods(Members)
                         .Where(m => string.Equals(m.Name, part.Name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == arguments.Length))
            {
                var converted = ConvertArguments(method.GetParameters(), arguments);
                // A static method is invoked without a target.
                if (converted != null) return method.Invoke(method.IsStatic ? null : target, converted);
            }
            // With no matching overload the result is null, handled as an unresolved reference.
            return null;
        }

        /// <summary>
        /// Static members and public static members of base types are found too, alongside instance
        /// members.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        private static object[] ConvertArguments(ParameterInfo[] parameters, object[] arguments)
        {
            var converted = new object[arguments.Length];
            for (int i = 0; i < arguments.Length; i++)
            {
                var type = parameters[i].ParameterType;
                // A null argument, or one already of the parameter's type, passes through as it
                // is.
                if (arguments[i] == null || type.IsInstanceOfType(arguments[i])) { converted[i] = arguments[i]; continue; }
                try
                {
                    converted[i] = Convert.ChangeType(arguments[i], type, CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
                {
                    // Returning null tells Member to try the next overload instead of failing.
                    return null;
                }
            }
            return converted;
        }

        private abstract class Node
        {
            public abstract void Render(StringBuilder output, Scope scope);
        }

        private class Block : Node
        {
            public readonly List<Node> Nodes = new List<Node>();

            public override void Render(StringBuilder output, Scope scope)
            {
                foreach (var node in Nodes) node.Render(output, scope);
            }
        }

        private class TextNode : Node
        {
            public string Text;

            public override void Render(StringBuilder output, Scope scope) => output.Append(Text);
        }

        private class Part
        {
            public string Name;
            public List<Expression> Arguments;
        }

        private class ReferenceNode : Node
        {
            public string Text;
            public bool Quiet;
            public string Root;
            public readonly List<Part> Parts = new List<Part>();

            public object Evaluate(Scope scope)
            {
                // An unknown root gives null; a null midway through the parts also stops the walk
                // with null.
                if (!scope.TryGet(Root, out object value)) return null;
                foreach (var part in Parts)
                {
                    if (value == null) return null;
                    value = Member(value, part, scope);
                }
                return value;
            }

            public override void Render(StringBuilder output, Scope scope)
            {
                object value = Evaluate(scope);
                // Any non-null value is written with its string form, so false becomes "False" and
                // an empty string writes nothing.
                if (value != null) output.Append(value);
                else if (!Quiet) output.Append(Text);
            }
        }

        private class ForeachNode : Node
        {
            public string Variable;
            public Expression List;
            public readonly Block Body = new Block();

            public override void Render(StringBuilder output, Scope scope)
            {
                // Each item gets a new scope over the current one, so the variable is visible in
                // nested blocks but not after the loop.
                foreach (var item in Items(List(scope)))
                    Body.Render(output, new Scope(new Dictionary<string, object> { { Variable, item } }, scope));
            }
        }

        private class IfNode : Node
        {
            public readonly List<Tuple<Expression, Block>> Branches = new List<Tuple<Expression, Block>>();
            public Block Else;

            public override void Render(StringBuilder output, Scope scope)
            {
                foreach (var branch in Branches)
                {
                    // Only the first branch whose condition is true renders; Else runs only when
                    // none match.
                    if (!IsTrue(branch.Item1(scope))) continue;
                    branch.Item2.Render(output, scope);
                    return;
                }
                Else?.Render(output, scope);
            }
        }

        #endregion
    }
}
