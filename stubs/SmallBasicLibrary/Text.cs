// Stand-in for Microsoft Small Basic's runtime library: the Text object (positions count from 1).
using System;

namespace Microsoft.SmallBasic.Library
{
  public static class Text
  {
    public static Primitive GetLength(Primitive text)
    {
      return text.ToString().Length;
    }

    public static Primitive StartsWith(Primitive text, Primitive subText)
    {
      return Primitive.FromBoolean(text.ToString().StartsWith(subText.ToString(), StringComparison.Ordinal));
    }

    public static Primitive IsSubText(Primitive text, Primitive subText)
    {
      return Primitive.FromBoolean(subText.ToString() != "" && text.ToString().Contains(subText.ToString(), StringComparison.Ordinal));
    }

    public static Primitive GetIndexOf(Primitive text, Primitive subText)
    {
      return text.ToString().IndexOf(subText.ToString(), StringComparison.Ordinal) + 1;
    }

    public static Primitive GetSubText(Primitive text, Primitive start, Primitive length)
    {
      string s = text.ToString();
      int from = (int)start.Number;
      int count = (int)length.Number;
      if (from < 1 || from > s.Length || count < 1)
      {
        return "";
      }
      return s.Substring(from - 1, Math.Min(count, s.Length - from + 1));
    }

    public static Primitive GetSubTextToEnd(Primitive text, Primitive start)
    {
      return GetSubText(text, start, GetLength(text));
    }

    public static Primitive Append(Primitive text1, Primitive text2)
    {
      return text1.ToString() + text2.ToString();
    }
  }
}
