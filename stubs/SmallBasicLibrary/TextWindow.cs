// Stand-in for Microsoft Small Basic's runtime library: the TextWindow object, on the console.
using System;

namespace Microsoft.SmallBasic.Library
{
  public static class TextWindow
  {
    /// <summary>
    /// This stub only has a setter, while Small Basic's TextWindow.CursorLeft can also be read.
    /// </summary>
    public static Primitive CursorLeft
    {
      set
      {
        Console.CursorLeft = (int)value.Number;
      }
    }

    public static void Write(Primitive data)
    {
      Console.Write(data.ToString());
    }

    public static void WriteLine(Primitive data)
    {
      Console.WriteLine(data.ToString());
    }

    public static Primitive Read()
    {
      return Console.ReadLine() ?? "";
    }

    public static void PauseIfVisible()
    {
      if (!Console.IsInputRedirected)
      {
        Console.ReadKey(true);
      }
    }
  }
}
