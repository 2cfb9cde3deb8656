// Stand-in for Microsoft Small Basic's runtime library: the Program object.
using System;

namespace Microsoft.SmallBasic.Library
{
  public static class Program
  {
    public static Primitive GetArgument(Primitive index)
    {
      string[] arguments = Environment.GetCommandLineArgs();
      int i = (int)index.Number;
      return i >= 1 && i < arguments.Length ? arguments[i] : "";
    }
  }
}
