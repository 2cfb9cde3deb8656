// Stand-in for Microsoft Small Basic's runtime library: a value that is text (numbers as invariant decimal text) or an array.
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.SmallBasic.Library
{
  public struct Primitive
  {
    private readonly string text;

    private readonly Dictionary<string, Primitive> items;

    private Primitive(string text, Dictionary<string, Primitive> items)
    {
      this.text = text;
      this.items = items;
    }

    internal decimal Number
    {
      get
      {
        decimal number;
        return TryNumber(out number) ? number : 0;
      }
    }

    internal IEnumerable<Primitive> Items
    {
      get
      {
        return items == null ? new Primitive[0] : items.Values;
      }
    }

    public static implicit operator Primitive(string value)
    {
      return new Primitive(value, null);
    }

    public static implicit operator Primitive(int value)
    {
      return FromNumber(value);
    }

    public static implicit operator Primitive(double value)
    {
      return FromNumber((decimal)value);
    }

    public static Primitive operator +(Primitive a, Primitive b)
    {
      decimal x;
      decimal y;
      if (a.TryNumber(out x) && b.TryNumber(out y))
      {
        return FromNumber(x + y);
      }
      return a.ToString() + b.ToString();
    }

    public static Primitive operator -(Primitive a, Primitive b)
    {
      return FromNumber(a.Number - b.Number);
    }

    public static Primitive operator -(Primitive a)
    {
      return FromNumber(-a.Number);
    }

    public static Primitive operator *(Primitive a, Primitive b)
    {
      return FromNumber(a.Number * b.Number);
    }

    public static Primitive operator /(Primitive a, Primitive b)
    {
      return FromNumber(a.Number / b.Number);
    }

    public static Primitive operator ==(Primitive a, Primitive b)
    {
      decimal x;
      decimal y;
      if (a.TryNumber(out x) && b.TryNumber(out y))
      {
        return FromBoolean(x == y);
      }
      return FromBoolean(a.ToString() == b.ToString());
    }

    public static Primitive operator !=(Primitive a, Primitive b)
    {
      return FromBoolean(!ConvertToBoolean(a == b));
    }

    public static Primitive operator <(Primitive a, Primitive b)
    {
      return FromBoolean(a.Number < b.Number);
    }

    public static Primitive operator >(Primitive a, Primitive b)
    {
      return FromBoolean(a.Number > b.Number);
    }

    public static Primitive operator <=(Primitive a, Primitive b)
    {
      return FromBoolean(a.Number <= b.Number);
    }

    public static Primitive operator >=(Primitive a, Primitive b)
    {
      return FromBoolean(a.Number >= b.Number);
    }

    public static Primitive op_And(Primitive a, Primitive b)
    {
      return FromBoolean(ConvertToBoolean(a) && ConvertToBoolean(b));
    }

    public static Primitive op_Or(Primitive a, Primitive b)
    {
      return FromBoolean(ConvertToBoolean(a) || ConvertToBoolean(b));
    }

    public static bool ConvertToBoolean(Primitive value)
    {
      return value.ToString() == "True";
    }

    public static Primitive SetArrayValue(Primitive value, Primitive array, Primitive index)
    {
      Dictionary<string, Primitive> items = array.items ?? new Dictionary<string, Primitive>();
      // The argument's own dictionary is changed in place, so the old array also sees the new
      // entry, while Small Basic arrays behave as values and setting an element leaves other
      // copies as they were.
      items[index.ToString()] = value;
      return new Primitive(null, items);
    }

    public static Primitive GetArrayValue(Primitive array, Primitive index)
    {
      Primitive value;
      if (array.items != null && array.items.TryGetValue(index.ToString(), out value))
      {
        return value;
      }
      return "";
    }

    internal static Primitive FromBoolean(bool value)
    {
      return value ? "True" : "False";
    }

    public override string ToString()
    {
      // An array has no text here, so it prints as empty, while Small Basic turns an array into
      // its text form of index=value; pairs.
      return text ?? "";
    }

    private static Primitive FromNumber(decimal value)
    {
      return value.ToString(CultureInfo.InvariantCulture);
    }

    private bool TryNumber(out decimal number)
    {
      return decimal.TryParse(ToString(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number);
    }
  }
}
