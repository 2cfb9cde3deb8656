// Stand-in for Microsoft Small Basic's runtime library: the start and end of a console run.
using System;
using System.Text;

namespace Microsoft.SmallBasic.Library.Internal
{
  public static class SmallBasicApplication
  {
    public static void BeginProgram()
    {
      Console.OutputEncoding = new UTF8Encoding(false);
    }

    public static void EndProgram()
    {
      Console.Out.Flush();
    }
  }
}
