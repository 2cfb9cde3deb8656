/*
 * Numbers the lines of an old-style BASIC listing and turns named labels into those line numbers.
 * The result is written to the input path with "_LN.txt" appended. All the work happens in _Main,
 * which shares state through static fields and runs three passes in order. The first pass numbers
 * each line as ten times its position, records label definitions in length order and turns them
 * into comment lines. The second pass replaces label references with the recorded numbers, longest
 * labels first, and narrows the range of lines it scans as it goes. The third pass appends the
 * numbered lines to the output file; console prompts control blank lines and overwriting, and
 * every error path jumps to one common exit.
 */
using System;

internal sealed class _SmallBasicProgram
{
  /// <summary>
  /// Input path from the first command-line argument; when it is empty the program stops right
  /// after printing the help text.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mfile_name1;
  
  /// <summary>
  /// Output path, built as the input path plus "_LN.txt", so the output file sits beside the input
  /// file.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mfile_name2;
  
  /// <summary>
  /// Label marker: the second argument, or "@" when that is empty. It must be exactly one
  /// character, and a label is the marker plus the text up to the next space.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mlabel_m;
  
  /// <summary>
  /// Comment keyword: the third argument, or "rem" when that is empty. Label definition lines get
  /// it as a prefix, and the replacement pass skips lines whose content starts with it.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mcomment_m;
  
  /// <summary>
  /// Holds the text "True" or "False"; "False" keeps number-only lines out of the output.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mblank_line_flg;
  
  /// <summary>
  /// A line starting with this two-character prefix keeps only its number, and its content is
  /// dropped.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mnot_out_m;
  
  /// <summary>
  /// Scratch number that first serves as a running character offset in the line count and later as
  /// the position of a space.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mwork01;
  
  private static Microsoft.SmallBasic.Library.Primitive mwork11;
  
  private static Microsoft.SmallBasic.Library.Primitive mwork12;
  
  private static Microsoft.SmallBasic.Library.Primitive mwork13;
  
  /// <summary>
  /// Holds console answers and the text results of library calls, such as "True" or "FAILED".
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mflg_chk;
  
  /// <summary>
  /// 1-based position where a label starts in a line.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mlbl_s;
  
  /// <summary>
  /// Length of a label including its marker.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mlbl_e;
  
  /// <summary>
  /// Current 1-based line index in every pass.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mline_count;
  
  /// <summary>
  /// First line scanned by the replacement pass; it is narrowed after each label.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mline_loop_start;
  
  /// <summary>
  /// First line that still contains the marker after the current label is replaced; 0 means no such
  /// line.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mline_loop_start2;
  
  /// <summary>
  /// Last line scanned by the replacement pass; it is narrowed after each label.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mline_loop_end;
  
  /// <summary>
  /// Last line that still contains the marker after the current label is replaced; 0 means no such
  /// line.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mline_loop_end2;
  
  /// <summary>
  /// Number of input lines found by the offset count, including one extra empty line when the text
  /// ends with CR+LF.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mline_total;
  
  /// <summary>
  /// Index into the label arrays, used during the insertion shift and as the countdown in the
  /// replacement pass.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mlabel_count;
  
  /// <summary>
  /// Lower bound of that countdown; it is 0 when there are no labels, so the loop body still runs
  /// once.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mlabel_loop_start;
  
  /// <summary>
  /// Number of label definitions found in the first pass.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mlabel_master;
  
  /// <summary>
  /// Number of label references replaced in the second pass.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mlabel_use;
  
  /// <summary>
  /// Progress threshold, raised by 0.1 each time a progress mark is printed.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mprogress;
  
  /// <summary>
  /// Output lines by 1-based line index; after the first pass most entries start with their line
  /// number and a space.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mtext;
  
  /// <summary>
  /// Label texts including the marker, kept in ascending order of length from index 1 up.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mlabel_name;
  
  /// <summary>
  /// Line number (position × 10) of each label, parallel to the label-name array.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mlabel_line;
  
  /// <summary>
  /// Runs the whole conversion as straight-line code; every refusal or failure jumps to the shared
  /// exit at the end.
  /// </summary>
  internal static void _Main()
  {
    Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.BeginProgram();
    mfile_name1 = Microsoft.SmallBasic.Library.Program.GetArgument(((Microsoft.SmallBasic.Library.Primitive)(1)));
    mfile_name2 = (mfile_name1 + ((Microsoft.SmallBasic.Library.Primitive)("_LN.txt")));
    mlabel_m = Microsoft.SmallBasic.Library.Program.GetArgument(((Microsoft.SmallBasic.Library.Primitive)(2)));
    // The empty-text checks here treat a blank argument as "not given" and fall back to the
    // default.
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mlabel_m == ((Microsoft.SmallBasic.Library.Primitive)("")))))
    {
      mlabel_m = ((Microsoft.SmallBasic.Library.Primitive)("@"));
    }
    
    mcomment_m = Microsoft.SmallBasic.Library.Program.GetArgument(((Microsoft.SmallBasic.Library.Primitive)(3)));
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mcomment_m == ((Microsoft.SmallBasic.Library.Primitive)("")))))
    {
      mcomment_m = ((Microsoft.SmallBasic.Library.Primitive)("rem"));
    }
    
    mblank_line_flg = ((Microsoft.SmallBasic.Library.Primitive)("True"));
    mnot_out_m = ((Microsoft.SmallBasic.Library.Primitive)("//"));
    mwork01 = ((Microsoft.SmallBasic.Library.Primitive)(0));
    mwork11 = ((Microsoft.SmallBasic.Library.Primitive)(""));
    mwork12 = ((Microsoft.SmallBasic.Library.Primitive)(""));
    mwork13 = ((Microsoft.SmallBasic.Library.Primitive)(""));
    mflg_chk = ((Microsoft.SmallBasic.Library.Primitive)(""));
    mlbl_s = ((Microsoft.SmallBasic.Library.Primitive)(0));
    mlbl_e = ((Microsoft.SmallBasic.Library.Primitive)(0));
    mline_count = ((Microsoft.SmallBasic.Library.Primitive)(0));
    mline_loop_start = ((Microsoft.SmallBasic.Library.Primitive)(1));
    mline_loop_start2 = ((Microsoft.SmallBasic.Library.Primitive)(1));
    mline_loop_end = ((Microsoft.SmallBasic.Library.Primitive)(1));
    mline_loop_end2 = ((Microsoft.SmallBasic.Library.Primitive)(1));
    mline_total = ((Microsoft.SmallBasic.Library.Primitive)(0));
    mlabel_count = ((Microsoft.SmallBasic.Library.Primitive)(0));
    mlabel_loop_start = ((Microsoft.SmallBasic.Library.Primitive)(0));
    mlabel_master = ((Microsoft.SmallBasic.Library.Primitive)(0));
    mlabel_use = ((Microsoft.SmallBasic.Library.Primitive)(0));
    mprogress = ((Microsoft.SmallBasic.Library.Primitive)(0));
    mtext = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(((Microsoft.SmallBasic.Library.Primitive)("-1")), mtext, ((Microsoft.SmallBasic.Library.Primitive)(0)));
    mlabel_name = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(((Microsoft.SmallBasic.Library.Primitive)("")), mlabel_name, ((Microsoft.SmallBasic.Library.Primitive)(0)));
    mlabel_line = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(-((Microsoft.SmallBasic.Library.Primitive)(1)), mlabel_line, ((Microsoft.SmallBasic.Library.Primitive)(0)));
    Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("Old basic text add line no (BAS-LINE) ver1.20 2018 by J.Doe")));
    // The Japanese help text covers usage (file, then optional marker and keyword) and
    // drag-and-drop. It also says the marker is reserved for labels and that files must be UTF-8
    // without BOM with CR+LF line breaks.
    Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("（説明）")));
    Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("bas-line.exe 読込ファイル名 [ラベル文字 省略時@] [コメント文字 省略時rem]")));
    Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
    Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("変換するテキストファイルを本EXEにドラッグ&ドロップしてください")));
    Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("テキスト内で使用するラベルは ")) + ((mlabel_m + ((Microsoft.SmallBasic.Library.Primitive)("ラベル名 と記述してください")))));
    Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("ラベル名以外の目的で ")) + ((mlabel_m + ((Microsoft.SmallBasic.Library.Primitive)(" は記述できません。chr$(64)等を使用してください")))));
    Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("テキスト保存形式は、文字コードUnicode(UTF-8 bom無)、改行コード(CR+LF)")));
    Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("Shift-JISは未対応です")));
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mfile_name1 == ((Microsoft.SmallBasic.Library.Primitive)("")))))
    {
      goto L2;
    }
    else
    {
      // The label parsing below steps over the marker with mlbl_s + 1, which only works for a
      // one-character marker.
      if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((Microsoft.SmallBasic.Library.Text.GetLength(mlabel_m) != ((Microsoft.SmallBasic.Library.Primitive)(1)))))
      {
        Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
        Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("ラベル文字の指定は1文字にしてください")));
      }
      else
      {
        Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
        Microsoft.SmallBasic.Library.TextWindow.Write(((Microsoft.SmallBasic.Library.Primitive)("空値行を出力しますか　(y/n)？ ")));
        // Any answer other than n or N, including an empty one, keeps blank lines in the output.
        mflg_chk = Microsoft.SmallBasic.Library.TextWindow.Read();
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_Or((mflg_chk == ((Microsoft.SmallBasic.Library.Primitive)("n"))), (mflg_chk == ((Microsoft.SmallBasic.Library.Primitive)("N"))))))
        {
          mblank_line_flg = ((Microsoft.SmallBasic.Library.Primitive)("False"));
          Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("出力しない")));
        }
        else
        {
          mblank_line_flg = ((Microsoft.SmallBasic.Library.Primitive)("True"));
          Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("出力する")));
        }
        
        Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
        Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("読込ファイル ")) + (mfile_name1));
        Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("変換ファイル ")) + (mfile_name2));
        // A length of zero covers both a missing and an empty input file.
        mwork11 = Microsoft.SmallBasic.Library.File.ReadContents(mfile_name1);
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((Microsoft.SmallBasic.Library.Text.GetLength(mwork11) == ((Microsoft.SmallBasic.Library.Primitive)(0)))))
        {
          Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
          Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("読込ファイルが存在しません")));
        }
        else
        {
          // A non-empty existing output file must be deleted first, because the write pass only
          // appends.
          mwork11 = Microsoft.SmallBasic.Library.File.ReadContents(mfile_name2);
          if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((Microsoft.SmallBasic.Library.Text.GetLength(mwork11) != ((Microsoft.SmallBasic.Library.Primitive)(0)))))
          {
            Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
            Microsoft.SmallBasic.Library.TextWindow.Write(((Microsoft.SmallBasic.Library.Primitive)("変換ファイルは既に存在します。上書きしますか　(y/n)？ ")));
            mflg_chk = Microsoft.SmallBasic.Library.TextWindow.Read();
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_Or((mflg_chk == ((Microsoft.SmallBasic.Library.Primitive)("n"))), (mflg_chk == ((Microsoft.SmallBasic.Library.Primitive)("N"))))))
            {
              goto L2;
            }
            else
            {
              mflg_chk = Microsoft.SmallBasic.Library.File.DeleteFile(mfile_name2);
              if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mflg_chk == ((Microsoft.SmallBasic.Library.Primitive)("FAILED")))))
              {
                Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
                Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("エラー　変換ファイルを削除できませんでした")));
                goto L2;
              }
            }
          }
          
          Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
          Microsoft.SmallBasic.Library.TextWindow.Write(((Microsoft.SmallBasic.Library.Primitive)("convert1:　")));
          // Counts lines by adding each line's length plus 2 for CR+LF until the offset passes the
          // total length. For "AB\r\nC" (length 5) the offsets are 4 then 7, giving 2 lines. For
          // "AB\r\nC\r\n" (length 7) the offset reaches 7, still <= 7, so a third empty line is
          // counted.
          mwork11 = Microsoft.SmallBasic.Library.File.ReadContents(mfile_name1);
          while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mwork01 <= Microsoft.SmallBasic.Library.Text.GetLength(mwork11))))
          {
            mline_total = (mline_total + ((Microsoft.SmallBasic.Library.Primitive)(1)));
            mwork01 = ((mwork01 + Microsoft.SmallBasic.Library.Text.GetLength(Microsoft.SmallBasic.Library.File.ReadLine(mfile_name1, mline_total))) + ((Microsoft.SmallBasic.Library.Primitive)(2)));
          }
          
          Microsoft.SmallBasic.Library.TextWindow.Write(((Microsoft.SmallBasic.Library.Primitive)("テキスト行数 ")) + (mline_total));
          mline_count = ((Microsoft.SmallBasic.Library.Primitive)(1));
          // First pass: record label definitions and give each line its number.
          while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mline_count <= mline_total)))
          {
            mwork11 = Microsoft.SmallBasic.Library.File.ReadLine(mfile_name1, mline_count);
            mflg_chk = Microsoft.SmallBasic.Library.Text.StartsWith(mwork11, mlabel_m);
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mflg_chk == ((Microsoft.SmallBasic.Library.Primitive)("True")))))
            {
              // The line starts with the marker, so mlbl_s is 1. For "@LOOP PRINT" the rest is
              // "LOOP PRINT" and mlbl_e starts at 11. The space at 5 cuts mlbl_e to 5, giving the
              // label "@LOOP"; without a space the whole line is the label.
              mlbl_s = Microsoft.SmallBasic.Library.Text.GetIndexOf(mwork11, mlabel_m);
              mwork12 = Microsoft.SmallBasic.Library.Text.GetSubText(mwork11, (mlbl_s + ((Microsoft.SmallBasic.Library.Primitive)(1))), (Microsoft.SmallBasic.Library.Text.GetLength(mwork11) - mlbl_s));
              mlbl_e = Microsoft.SmallBasic.Library.Text.GetLength(mwork12) + ((Microsoft.SmallBasic.Library.Primitive)(1));
              mwork01 = Microsoft.SmallBasic.Library.Text.GetIndexOf(mwork12, ((Microsoft.SmallBasic.Library.Primitive)(" ")));
              if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mwork01 > ((Microsoft.SmallBasic.Library.Primitive)(0)))))
              {
                // The expression reduces to mlbl_e = mwork01, the position of the space within the
                // rest of the line.
                mlbl_e = (mlbl_e - (mlbl_e - mwork01));
              }
              
              // mlbl_e of 1 means nothing follows the marker before a space or the end of the
              // line, as in "@" or "@ GOTO".
              if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mlbl_e == ((Microsoft.SmallBasic.Library.Primitive)(1)))))
              {
                Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
                Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("エラー　行　")) + ((mline_count + ((Microsoft.SmallBasic.Library.Primitive)("　ラベル定義が空値です")))));
                goto L2;
              }
              
              mwork13 = Microsoft.SmallBasic.Library.Text.GetSubText(mwork11, mlbl_s, mlbl_e);
              // The duplicate check compares the full label text, marker included, against every
              // recorded label.
              mflg_chk = Microsoft.SmallBasic.Library.Array.ContainsValue(mlabel_name, mwork13);
              if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mflg_chk == ((Microsoft.SmallBasic.Library.Primitive)("True")))))
              {
                Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
                Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("エラー　行　")) + ((mline_count + ((Microsoft.SmallBasic.Library.Primitive)("　ラベル定義が重複してます")))));
                goto L2;
              }
              
              // The definition becomes a comment line, such as "rem @LOOP PRINT". It still gets a
              // number, but the replacement pass skips it, so its own label text is never
              // replaced.
              mwork11 = ((mcomment_m + ((Microsoft.SmallBasic.Library.Primitive)(" "))) + (mwork11));
              mlabel_master = (mlabel_master + ((Microsoft.SmallBasic.Library.Primitive)(1)));
              mlabel_count = mlabel_master;
              // Insertion step: each entry longer than the new label moves up one slot. The shift
              // stops at sentinel index 0 (length 0), and labels of equal length keep their
              // definition order.
              while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((Microsoft.SmallBasic.Library.Text.GetLength(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mlabel_name, (mlabel_count - ((Microsoft.SmallBasic.Library.Primitive)(1))))) > Microsoft.SmallBasic.Library.Text.GetLength(mwork13))))
              {
                mlabel_name = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mlabel_name, (mlabel_count - ((Microsoft.SmallBasic.Library.Primitive)(1)))), mlabel_name, mlabel_count);
                mlabel_line = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mlabel_line, (mlabel_count - ((Microsoft.SmallBasic.Library.Primitive)(1)))), mlabel_line, mlabel_count);
                mlabel_count = (mlabel_count - ((Microsoft.SmallBasic.Library.Primitive)(1)));
              }
              
              mlabel_name = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(mwork13, mlabel_name, mlabel_count);
              // The label's number is its position × 10, the same number this line receives below.
              mlabel_line = Microsoft.SmallBasic.Library.Primitive.SetArrayValue((mline_count * ((Microsoft.SmallBasic.Library.Primitive)(10))), mlabel_line, mlabel_count);
            }
            
            // First two characters of the line, after any comment prefix added above.
            mwork12 = Microsoft.SmallBasic.Library.Text.GetSubText(mwork11, ((Microsoft.SmallBasic.Library.Primitive)(1)), ((Microsoft.SmallBasic.Library.Primitive)(2)));
            // The pair matches only if it occurs in "0 1 2 3 4 5 6 7 8 9 ", that is, a digit
            // followed by a space or a space followed by a digit.
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And((Microsoft.SmallBasic.Library.Text.GetLength(mwork12) == ((Microsoft.SmallBasic.Library.Primitive)(2))), (Microsoft.SmallBasic.Library.Text.IsSubText(((Microsoft.SmallBasic.Library.Primitive)("0 1 2 3 4 5 6 7 8 9 ")), mwork12) == ((Microsoft.SmallBasic.Library.Primitive)("True"))))))
            {
              if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((Microsoft.SmallBasic.Library.Text.GetSubText(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mtext, (mline_count - ((Microsoft.SmallBasic.Library.Primitive)(1)))), ((Microsoft.SmallBasic.Library.Primitive)(1)), ((Microsoft.SmallBasic.Library.Primitive)(2))) >= mwork12)))
              {
                mtext = Microsoft.SmallBasic.Library.Primitive.SetArrayValue((mline_count * ((Microsoft.SmallBasic.Library.Primitive)(10))) + ((Microsoft.SmallBasic.Library.Primitive)(" ")), mtext, mline_count);
              }
              else
              {
                mtext = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(mwork11, mtext, mline_count);
              }
            }
            else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mwork12 == mnot_out_m)))
            {
              // These lines keep only their number, which the write pass then treats as a blank
              // line.
              mtext = Microsoft.SmallBasic.Library.Primitive.SetArrayValue((mline_count * ((Microsoft.SmallBasic.Library.Primitive)(10))) + ((Microsoft.SmallBasic.Library.Primitive)(" ")), mtext, mline_count);
            }
            else
            {
              mtext = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Text.Append(mline_count * ((Microsoft.SmallBasic.Library.Primitive)(10)), ((Microsoft.SmallBasic.Library.Primitive)(" ")) + (mwork11)), mtext, mline_count);
            }
            
            mline_count = (mline_count + ((Microsoft.SmallBasic.Library.Primitive)(1)));
          }
          
          Microsoft.SmallBasic.Library.TextWindow.CursorLeft = ((Microsoft.SmallBasic.Library.Primitive)(35));
          Microsoft.SmallBasic.Library.TextWindow.Write(((Microsoft.SmallBasic.Library.Primitive)("ラベル定義数 ")) + (mlabel_master));
          Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
          Microsoft.SmallBasic.Library.TextWindow.Write(((Microsoft.SmallBasic.Library.Primitive)("convert2:　")));
          // With no labels the countdown starts and ends at index 0, so the body runs once against
          // the empty sentinel label.
          if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mlabel_master == ((Microsoft.SmallBasic.Library.Primitive)(0)))))
          {
            mlabel_loop_start = ((Microsoft.SmallBasic.Library.Primitive)(0));
          }
          else
          {
            mlabel_loop_start = ((Microsoft.SmallBasic.Library.Primitive)(1));
          }
          
          mline_loop_end = mline_total;
          mlabel_count = mlabel_master;
          // Because -1 < 0 always holds, this is a countdown from mlabel_master to
          // mlabel_loop_start. It handles labels from longest to shortest, so "@A" cannot replace
          // the front of "@AB"; the longer reference has already been replaced by then.
          while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((-((Microsoft.SmallBasic.Library.Primitive)(1)) < ((Microsoft.SmallBasic.Library.Primitive)(0)))) ? Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mlabel_count >= mlabel_loop_start)) : Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mlabel_count <= mlabel_loop_start)))
          {
            mline_loop_start2 = ((Microsoft.SmallBasic.Library.Primitive)(0));
            mline_loop_end2 = ((Microsoft.SmallBasic.Library.Primitive)(0));
            mlbl_e = Microsoft.SmallBasic.Library.Text.GetLength(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mlabel_name, mlabel_count));
            mline_count = mline_loop_start;
            while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mline_count <= mline_loop_end)))
            {
              // Position just past the first space, which is the first character after the line
              // number.
              mwork01 = (Microsoft.SmallBasic.Library.Text.GetIndexOf(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mtext, mline_count), ((Microsoft.SmallBasic.Library.Primitive)(" "))) + ((Microsoft.SmallBasic.Library.Primitive)(1)));
              mwork12 = Microsoft.SmallBasic.Library.Text.GetSubText(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mtext, mline_count), mwork01, Microsoft.SmallBasic.Library.Text.GetLength(mcomment_m));
              // Lines whose content starts with the comment keyword, including every label
              // definition, are left as they are.
              if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mwork12 == mcomment_m)))
              {
              }
              else
              {
                // Lines without the marker are skipped and do not affect the narrowed range.
                if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((Microsoft.SmallBasic.Library.Text.IsSubText(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mtext, mline_count), mlabel_m) == ((Microsoft.SmallBasic.Library.Primitive)("False")))))
                {
                  goto L0;
                }
                
                // Replaces the label at each place it occurs in the line, one occurrence per
                // iteration, counting each one in mlabel_use.
                while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((Microsoft.SmallBasic.Library.Text.IsSubText(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mtext, mline_count), Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mlabel_name, mlabel_count)) == ((Microsoft.SmallBasic.Library.Primitive)("True")))))
                {
                  mlbl_s = Microsoft.SmallBasic.Library.Text.GetIndexOf(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mtext, mline_count), Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mlabel_name, mlabel_count));
                  mwork12 = Microsoft.SmallBasic.Library.Text.GetSubText(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mtext, mline_count), ((Microsoft.SmallBasic.Library.Primitive)(1)), mlbl_s - ((Microsoft.SmallBasic.Library.Primitive)(1)));
                  mwork12 = Microsoft.SmallBasic.Library.Text.Append(mwork12, Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mlabel_line, mlabel_count));
                  mwork12 = Microsoft.SmallBasic.Library.Text.Append(mwork12, Microsoft.SmallBasic.Library.Text.GetSubTextToEnd(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mtext, mline_count), mlbl_s + mlbl_e));
                  mtext = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(mwork12, mtext, mline_count);
                  mlabel_use = (mlabel_use + ((Microsoft.SmallBasic.Library.Primitive)(1)));
                }
                
                // A line that still holds the marker refers to a shorter label or to an undefined
                // one. The first and last such lines bound the scan for the next label.
                if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((Microsoft.SmallBasic.Library.Text.IsSubText(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mtext, mline_count), mlabel_m) == ((Microsoft.SmallBasic.Library.Primitive)("True")))))
                {
                  if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mline_loop_start2 == ((Microsoft.SmallBasic.Library.Primitive)(0)))))
                  {
                    mline_loop_start2 = mline_count;
                  }
                  
                  mline_loop_end2 = mline_count;
                }
                
              }
              
              L0: ;
              mline_count = (mline_count + ((Microsoft.SmallBasic.Library.Primitive)(1)));
            }
            
            // The range is narrowed only when some scanned line still has the marker; otherwise
            // the previous range stays.
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mline_loop_start2 > ((Microsoft.SmallBasic.Library.Primitive)(0)))))
            {
              mline_loop_start = mline_loop_start2;
            }
            
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mline_loop_end2 > ((Microsoft.SmallBasic.Library.Primitive)(0)))))
            {
              mline_loop_end = mline_loop_end2;
            }
            
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mlabel_master == ((Microsoft.SmallBasic.Library.Primitive)(0)))))
            {
              Microsoft.SmallBasic.Library.TextWindow.Write(((Microsoft.SmallBasic.Library.Primitive)("ｏ")));
            }
            else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((((mlabel_master - mlabel_count + ((Microsoft.SmallBasic.Library.Primitive)(1))) / mlabel_master) > mprogress)))
            {
              Microsoft.SmallBasic.Library.TextWindow.Write(((Microsoft.SmallBasic.Library.Primitive)("ｏ")));
              mprogress = (mprogress + ((Microsoft.SmallBasic.Library.Primitive)(0.1)));
            }
            
            mlabel_count = (mlabel_count - ((Microsoft.SmallBasic.Library.Primitive)(1)));
          }
          
          Microsoft.SmallBasic.Library.TextWindow.CursorLeft = ((Microsoft.SmallBasic.Library.Primitive)(35));
          Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("ラベル使用数 ")) + (mlabel_use));
          // A nonzero value left by the last label processed means a non-comment line still holds
          // the marker after every replacement. The first such line is reported, and the user can
          // still choose to write the file.
          if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mline_loop_start2 > ((Microsoft.SmallBasic.Library.Primitive)(0)))))
          {
            Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("エラー　行　")) + ((mline_loop_start2 + ((Microsoft.SmallBasic.Library.Primitive)("　ラベル定義が存在しません")))));
            Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
            Microsoft.SmallBasic.Library.TextWindow.Write(((Microsoft.SmallBasic.Library.Primitive)("この状態でファイル書き込みを行いますか　(y/n)？ ")));
            mflg_chk = Microsoft.SmallBasic.Library.TextWindow.Read();
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_Or((mflg_chk == ((Microsoft.SmallBasic.Library.Primitive)("n"))), (mflg_chk == ((Microsoft.SmallBasic.Library.Primitive)("N"))))))
            {
              goto L2;
            }
            
          }
          
          // Write pass: append the entries to the output file in line order.
          mline_count = ((Microsoft.SmallBasic.Library.Primitive)(1));
          while (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mline_count <= mline_total)))
          {
            // mwork12 is the single character after the line number; it is empty when the entry is
            // number-only.
            mwork01 = (Microsoft.SmallBasic.Library.Text.GetIndexOf(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mtext, mline_count), ((Microsoft.SmallBasic.Library.Primitive)(" ")))) + ((Microsoft.SmallBasic.Library.Primitive)(1));
            mwork12 = Microsoft.SmallBasic.Library.Text.GetSubText(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mtext, mline_count), mwork01, ((Microsoft.SmallBasic.Library.Primitive)(1)));
            // With blank lines turned off, number-only entries are not written; these come from
            // empty source lines, "//" lines and the comparison case above.
            if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And((mwork12 == ((Microsoft.SmallBasic.Library.Primitive)(""))), (mblank_line_flg == ((Microsoft.SmallBasic.Library.Primitive)("False"))))))
            {
            }
            else
            {
              // A number-only last line is never written; this covers the extra empty line counted
              // when the input ends with CR+LF.
              if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And((mwork12 == ((Microsoft.SmallBasic.Library.Primitive)(""))), (mline_count == mline_total))))
              {
                goto L1;
              }
              
              // Earlier steps left the output file absent or deleted, unless it was an empty file;
              // each entry is then appended after the previous one.
              mflg_chk = Microsoft.SmallBasic.Library.File.AppendContents(mfile_name2, Microsoft.SmallBasic.Library.Primitive.GetArrayValue(mtext, mline_count));
              if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((mflg_chk == ((Microsoft.SmallBasic.Library.Primitive)("FAILED")))))
              {
                Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
                Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("エラー　ファイルの書き込みに失敗しました")));
                goto L2;
              }
              
            }
            
            L1: ;
            mline_count = (mline_count + ((Microsoft.SmallBasic.Library.Primitive)(1)));
          }
          
          Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
          Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("変換ファイルを出力しました")));
        }
        
      }
      
    }
    
    // Common exit for success, refusals and errors: it prints the closing message and waits for a
    // key if the window is visible.
    L2: ;
    Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("")));
    Microsoft.SmallBasic.Library.TextWindow.WriteLine(((Microsoft.SmallBasic.Library.Primitive)("---プログラムを終了します---")));
    Microsoft.SmallBasic.Library.TextWindow.PauseIfVisible();
    Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.EndProgram();
  }
}
