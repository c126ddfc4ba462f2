// Stand-in for org.matheval's Expression (parse, getVariables, Bind, Eval<T>), decimal arithmetic rounded to 6 decimals.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace org.matheval
{
  public class Expression
  {
    static readonly Regex Token = new Regex(@"\G\s*(\d+\.?\d*|\.\d+|[A-Za-z_]\w*|\|\||&&|==|!=|<>|<=|>=|[-+*/%^<>=(),])");
    static readonly Dictionary<string, int> Precedence = new Dictionary<string, int>
    {
      ["||"] = 100, ["&&"] = 200, ["="] = 300, ["=="] = 300, ["!="] = 300, ["<>"] = 300,
      ["<"] = 400, ["<="] = 400, [">"] = 400, [">="] = 400, ["+"] = 500, ["-"] = 500, ["*"] = 600, ["/"] = 600, ["%"] = 600,
    };
    /// <summary>
    /// Only these functions are defined, so a call to any other name, such as sin or cos, fails
    /// here with an unknown-function error, while org.matheval also provides trigonometric
    /// functions.
    /// </summary>
    static readonly Dictionary<string, Func<List<Func<object>>, object>> Functions = new Dictionary<string, Func<List<Func<object>>, object>>
    {
      ["if"] = a => Arity(a, 3) && Bool(a[0]()) ? a[1]() : a[2](),
      ["and"] = a => a.All(x => Bool(x())),
      ["or"] = a => a.Any(x => Bool(x())),
      ["not"] = a => Arity(a, 1) && !Bool(a[0]()),
      ["min"] = a => Values(a).Min(),
      ["max"] = a => Values(a).Max(),
      ["sum"] = a => Values(a).Sum(),
      ["average"] = a => Values(a).Average(),
      ["abs"] = a => Math.Abs(Arg(a, 0, 1)),
      ["round"] = a => Math.Round(Arg(a, 0, 2), a.Count > 1 ? (int)Num(a[1]()) : 0, MidpointRounding.AwayFromZero),
      ["int"] = a => Math.Floor(Arg(a, 0, 1)),
      ["floor"] = a => Step(a, Math.Floor),
      ["ceiling"] = a => Step(a, Math.Ceiling),
      ["mod"] = a => { decimal n = Arg(a, 0, 2), d = Arg(a, 1, 2); return n - d * Math.Floor(n / d); },
      ["power"] = a => Pow(Arg(a, 0, 2), Arg(a, 1, 2)),
      ["sqrt"] = a => Real(a, Math.Sqrt),
      ["ln"] = a => Real(a, Math.Log),
      ["log10"] = a => Real(a, Math.Log10),
      ["exp"] = a => Real(a, Math.Exp),
    };

    readonly string _text;
    readonly Dictionary<string, decimal> _values = new Dictionary<string, decimal>();
    List<string> _tokens, _variables;
    int _pos;
    Func<object> _root;

    public Expression(string text)
    {
      _text = text ?? "";
    }

    public List<string> getVariables()
    {
      Compile();
      return new List<string>(_variables);
    }

    public Expression Bind(string name, object value)
    {
      _values[name.ToLowerInvariant()] = Math.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture), 6);
      return this;
    }

    public T Eval<T>()
    {
      Compile();
      var result = _root();
      if (result is decimal d) result = Math.Round(d, 6);
      return (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
    }

    void Compile()
    {
      if (_root != null) return;
      _tokens = new List<string>();
      _variables = new List<string>();
      _pos = 0;
      var end = 0;
      for (var m = Token.Match(_text); m.Success; m = m.NextMatch())
      {
        _tokens.Add(m.Groups[1].Value);
        end = m.Index + m.Length;
      }
      if (_text.Substring(end).Trim().Length > 0) throw Error($"unexpected character '{_text.Substring(end).Trim()[0]}'");
      var root = Binary(0);
      if (_pos < _tokens.Count) throw Error($"unexpected '{_tokens[_pos]}'");
      _root = root;
    }

    Exception Error(string what) => new FormatException($"Parse error in \"{_text}\": {what}");

    string Peek => _pos < _tokens.Count ? _tokens[_pos] : null;

    string Next() => _pos < _tokens.Count ? _tokens[_pos++] : throw Error("unexpected end");

    Func<object> Binary(int minPrecedence)
    {
      var left = Unary();
      while (Peek != null && Precedence.TryGetValue(Peek, out var p) && p > minPrecedence)
      {
        var op = Next();
        Func<object> l = left, r = Binary(p);
        left = () => Apply(op, l, r);
      }
      return left;
    }

    Func<object> Unary()
    {
      if (Peek == "-" || Peek == "+")
      {
        var negate = Next() == "-";
        var operand = Unary();
        return () => negate ? -Num(operand()) : Num(operand());
      }
      var b = Primary();
      if (Peek != "^") return b;
      Next();
      var e = Unary();
      return () => Pow(Num(b()), Num(e()));
    }

    Func<object> Primary()
    {
      var t = Next();
      if (t == "(")
      {
        var inner = Binary(0);
        if (Next() != ")") throw Error("')' expected");
        return inner;
      }
      if (char.IsDigit(t[0]) || t[0] == '.')
      {
        var number = decimal.Parse(t, CultureInfo.InvariantCulture);
        return () => number;
      }
      if (!char.IsLetter(t[0]) && t[0] != '_') throw Error($"unexpected '{t}'");
      var name = t.ToLowerInvariant();
      if (Peek == "(")
      {
        Next();
        var args = new List<Func<object>>();
        if (Peek != ")")
          do args.Add(Binary(0)); while (Peek == "," && Next() == ",");
        if (Next() != ")") throw Error("')' expected");
        if (!Functions.TryGetValue(name, out var f)) throw Error($"unknown function '{t}'");
        return () => f(args);
      }
      switch (name)
      {
        case "pi": return () => (decimal)Math.PI;
        case "e": return () => (decimal)Math.E;
        case "true": return () => true;
        case "false": return () => false;
      }
      if (!_variables.Any(v => string.Equals(v, t, StringComparison.OrdinalIgnoreCase))) _variables.Add(t);
      return () => _values.TryGetValue(name, out var v) ? v : throw new InvalidOperationException($"Variable '{t}' is not set");
    }

    static object Apply(string op, Func<object> l, Func<object> r)
    {
      switch (op)
      {
        case "||": return Bool(l()) || Bool(r());
        case "&&": return Bool(l()) && Bool(r());
        case "=": case "==": return Equals(l(), r());
        case "!=": case "<>": return !Equals(l(), r());
      }
      decimal a = Num(l()), b = Num(r());
      switch (op)
      {
        case "<": return a < b;
        case "<=": return a <= b;
        case ">": return a > b;
        case ">=": return a >= b;
        case "+": return a + b;
        case "-": return a - b;
        case "*": return a * b;
        case "/": return a / b;
        default: return a % b;
      }
    }

    static decimal Num(object o) => Convert.ToDecimal(o, CultureInfo.InvariantCulture);

    static bool Bool(object o) => Convert.ToBoolean(o, CultureInfo.InvariantCulture);

    static decimal Pow(decimal a, decimal b) => (decimal)Math.Pow((double)a, (double)b);

    static bool Arity(List<Func<object>> a, int n) => a.Count == n ? true : throw new ArgumentException($"{n} argument(s) expected, got {a.Count}");

    static decimal Arg(List<Func<object>> a, int i, int max) => a.Count >= i + 1 && a.Count <= max ? Num(a[i]()) : throw new ArgumentException($"wrong number of arguments ({a.Count})");

    static IEnumerable<decimal> Values(List<Func<object>> a) => a.Count > 0 ? a.Select(x => Num(x())).ToList() : throw new ArgumentException("arguments expected");

    static decimal Real(List<Func<object>> a, Func<double, double> f) => (decimal)f((double)Arg(a, 0, 1));

    static decimal Step(List<Func<object>> a, Func<decimal, decimal> f)
    {
      decimal n = Arg(a, 0, 2), s = a.Count > 1 ? Num(a[1]()) : 1;
      return f(n / s) * s;
    }
  }
}
