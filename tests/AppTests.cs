/*
 * Runs App.Main with console output captured and a single empty line as input, then parses the
 * printed text. It checks for three results with zero return codes, that the third equals the
 * first minus the second, an empty error queue and the closing message.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Example2.Tests
{
  public class AppTests
  {
    [Fact]
    public void MainMeasuresReadsTheErrorQueueAndCloses()
    {
      StringWriter output = new StringWriter();
      Console.SetOut(output);
      Console.SetIn(new StringReader("\n"));

      App.Main(new string[0]);

      string text = output.ToString();
      double[] results = Regex.Matches(text, @"Result: (\S+)").Select(m => double.Parse(m.Groups[1].Value)).ToArray();
      Assert.Equal(3, results.Length);
      Assert.Equal(3, Regex.Matches(text, "RcCode: 0" + Environment.NewLine).Count);
      Assert.True(results[0] > results[1]);
      // A precision of 9 compares to nine decimal places, so rounding in the subtraction does not
      // fail the test.
      Assert.Equal(results[0] - results[1], results[2], 9);
      Assert.Contains("ErrorQuery: 0, No error", text);
      Assert.Contains("  Driver Closed", text);
    }
  }
}
