/*
 * Runs the built bas-line program as its own process through dotnet, with each test in a fresh
 * temporary folder, and checks both what it prints and the numbered file it writes beside the
 * input. Run writes all the prepared answers to standard input and closes it, reads the whole
 * output, and requires that output to end with the closing message. Input and Output name in.bas
 * and the in.bas_LN.txt it converts to. Dispose deletes the folder and everything in it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

// Each test runs the built bas-line as a user does: its own process, arguments, answers on standard input.
public class JobTests : IDisposable
{
  /// <summary>
  /// Every call to Run requires the output to end with this line followed by a single LF, on help
  /// and error runs too.
  /// </summary>
  private const string End = "---プログラムを終了します---";

  /// <summary>
  /// xUnit makes a new instance for each test, so each test gets its own folder and no files are
  /// shared.
  /// </summary>
  private readonly string dir = Directory.CreateTempSubdirectory("bas-line-").FullName;

  private string Input
  {
    get { return Path.Combine(dir, "in.bas"); }
  }

  private string Output
  {
    get { return Path.Combine(dir, "in.bas_LN.txt"); }
  }

  public void Dispose()
  {
    Directory.Delete(dir, true);
  }

  private string Run(string answers, params string[] arguments)
  {
    ProcessStartInfo start = new ProcessStartInfo("dotnet");
    start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "bas-line.dll"));
    foreach (string argument in arguments)
    {
      start.ArgumentList.Add(argument);
    }
    // The relative "in.bas" argument and the file the program writes both resolve inside the
    // temporary folder.
    start.WorkingDirectory = dir;
    start.RedirectStandardInput = true;
    start.RedirectStandardOutput = true;
    // Decoded as UTF-8 so the Japanese messages compare as written.
    start.StandardOutputEncoding = Encoding.UTF8;
    using (Process process = Process.Start(start))
    {
      process.StandardInput.Write(answers);
      // Closing input means a prompt beyond the given answers meets end of input instead of
      // waiting forever.
      process.StandardInput.Close();
      // Output is read to the end before WaitForExit, because waiting first could block once the
      // pipe buffer fills.
      string output = process.StandardOutput.ReadToEnd();
      process.WaitForExit();
      Assert.EndsWith(End + "\n", output);
      return output;
    }
  }

  [Fact]
  public void HelpWithoutFileEndsWritingNothing()
  {
    // With no arguments the program shows help and ends, and the folder must stay empty, which
    // proves nothing was written.
    string output = Run("");
    Assert.StartsWith("Old basic text add line no (BAS-LINE) ver1.20 2018 by J.Doe\n（説明）\n", output);
    Assert.DoesNotContain("空値行", output);
    Assert.Empty(Directory.GetFileSystemEntries(dir));
  }

  [Fact]
  public void ConvertNumbersLinesAndReplacesLabels()
  {
    // In this input, @end is defined on the sixth line, numbered 60, so GOTO @end becomes GOTO 60.
    // A line that starts with a label gets rem put in front, and "rem see @top" is left as it
    // stands. Three labels are defined and three are used, and the reported line count is 9 for
    // these 8 lines.
    File.WriteAllText(Input, "GOTO @end\r\n@top PRINT 1\r\nrem see @top\r\n// skip\r\nGOSUB @top\r\n@end\r\n@e\r\nGOTO @e\r\n");
    // The single answer y keeps the // line as an empty numbered line, 40.
    string output = Run("y\n", "in.bas");
    Assert.Equal("10 GOTO 60\r\n20 rem @top PRINT 1\r\n30 rem see @top\r\n40 \r\n50 GOSUB 20\r\n60 rem @end\r\n70 rem @e\r\n80 GOTO 70\r\n", File.ReadAllText(Output));
    Assert.Contains("テキスト行数 9", output);
    Assert.Contains("ラベル定義数 3", output);
    Assert.Contains("ラベル使用数 3", output);
    Assert.Contains("変換ファイルを出力しました", output);
  }

  [Fact]
  public void OptionsSetMarkAndCommentWord()
  {
    File.WriteAllText(Input, "*top PRINT 1\r\nGOTO *top\r\n");
    // The third and fourth arguments set the label mark to * and the comment word to '.
    Run("y\n", "in.bas", "*", "'");
    Assert.Equal("10 ' *top PRINT 1\r\n20 GOTO 10\r\n", File.ReadAllText(Output));
    // Deleting the file means the next run meets no existing output, and the check that follows
    // shows it wrote nothing.
    File.Delete(Output);
    Assert.Contains("ラベル文字の指定は1文字にしてください", Run("y\n", "in.bas", "**"));
    Assert.False(File.Exists(Output));
  }

  [Fact]
  public void BlankLinesLeftOutWhenAnsweredNo()
  {
    File.WriteAllText(Input, "A\r\n\r\n// skip\r\nB\r\n");
    Assert.Contains("出力しない", Run("n\n", "in.bas"));
    Assert.Equal("10 A\r\n40 B\r\n", File.ReadAllText(Output));
  }

  [Fact]
  public void OverwriteAsksFirst()
  {
    File.WriteAllText(Input, "A\r\n");
    File.WriteAllText(Output, "old\r\n");
    // The answers are y for blank lines and then n to the overwrite question, so the old file
    // stays untouched.
    Assert.Contains("変換ファイルは既に存在します。上書きしますか", Run("y\nn\n", "in.bas"));
    Assert.Equal("old\r\n", File.ReadAllText(Output));
    Run("y\ny\n", "in.bas");
    Assert.Equal("10 A\r\n", File.ReadAllText(Output));
  }

  [Theory]
  [InlineData(null, "y\n", "読込ファイルが存在しません", null)]
  [InlineData("A\r\n@\r\n", "y\n", "エラー　行　2　ラベル定義が空値です", null)]
  [InlineData("@a\r\n@a X\r\n", "y\n", "エラー　行　2　ラベル定義が重複してます", null)]
  [InlineData("A\r\nGOTO @a\r\n", "y\nn\n", "エラー　行　2　ラベル定義が存在しません", null)]
  [InlineData("A\r\nGOTO @a\r\n", "y\ny\n", "エラー　行　2　ラベル定義が存在しません", "10 A\r\n20 GOTO @a\r\n")]
  public void ErrorsInTheInput(string input, string answers, string message, string written)
  {
    // A null input leaves in.bas absent, which covers the missing-file case.
    if (input != null)
    {
      File.WriteAllText(Input, input);
    }
    Assert.Contains(message, Run(answers, "in.bas"));
    // A null value for written means no output file may exist. In the undefined-label case,
    // answering y to the second question writes the file with GOTO @a left unchanged.
    Assert.Equal(written, File.Exists(Output) ? File.ReadAllText(Output) : null);
  }
}
