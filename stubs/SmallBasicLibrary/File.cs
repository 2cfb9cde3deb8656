// Stand-in for Microsoft Small Basic's runtime library: the File object (UTF-8 without BOM, CR+LF line ends).
using System;
using System.Text;

namespace Microsoft.SmallBasic.Library
{
  /// <summary>
  /// Failures come back only as return values here, while Small Basic's File object also keeps the
  /// last error message in File.LastError.
  /// </summary>
  public static class File
  {
    public static Primitive ReadContents(Primitive filePath)
    {
      try
      {
        return System.IO.File.ReadAllText(filePath.ToString());
      }
      catch (Exception)
      {
        return "";
      }
    }

    public static Primitive ReadLine(Primitive filePath, Primitive lineNumber)
    {
      int n = (int)lineNumber.Number;
      try
      {
        foreach (string line in System.IO.File.ReadLines(filePath.ToString()))
        {
          if (--n == 0)
          {
            return line;
          }
        }
      }
      catch (Exception)
      {
      }
      return "";
    }

    public static Primitive DeleteFile(Primitive filePath)
    {
      try
      {
        System.IO.File.Delete(filePath.ToString());
        return "SUCCESS";
      }
      catch (Exception)
      {
        return "FAILED";
      }
    }

    public static Primitive AppendContents(Primitive filePath, Primitive contents)
    {
      try
      {
        System.IO.File.AppendAllText(filePath.ToString(), contents.ToString() + "\r\n", new UTF8Encoding(false));
        return "SUCCESS";
      }
      catch (Exception)
      {
        return "FAILED";
      }
    }
  }
}
