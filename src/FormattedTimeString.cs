/*
 * Formats times as minutes and two-digit seconds, caching each whole-second string in a lazily
 * created static dictionary so repeated values reuse one string.
 */
using System.Collections.Generic;

public class FormattedTimeString
  {
    private static Dictionary<int, string> _secondsTimeConversion;

    private static Dictionary<int, string> secondsTimeConversion
    {
      get
      {
        if (FormattedTimeString._secondsTimeConversion == null)
          FormattedTimeString._secondsTimeConversion = new Dictionary<int, string>();
        return FormattedTimeString._secondsTimeConversion;
      }
    }

    public static string GetStringInDictionary(int seconds)
    {
      if (!FormattedTimeString.secondsTimeConversion.ContainsKey(seconds))
        FormattedTimeString.secondsTimeConversion[seconds] = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
      return FormattedTimeString.secondsTimeConversion[seconds];
    }

    /// <summary>
    /// Divides by 1000 before formatting, so 5000 ms gives "0:05".
    /// </summary>
    public static string GetString(float ms)
    {
      return FormattedTimeString.GetStringInDictionary((int) ((double) ms / 1000.0));
    }

    public static string GetStringForSeconds(float seconds)
    {
      return FormattedTimeString.GetStringInDictionary((int) seconds);
    }

    public static string GetStringForSecondsWithHundredths(float seconds)
    {
      // The int cast truncates, so 65.437 gives whole 65 and hundredths 43, producing "1:05:43".
      int wholeSeconds = (int) seconds;
      return string.Format("{0}:{1:00}", FormattedTimeString.GetStringInDictionary(wholeSeconds), (int) (((double) seconds - (double) wholeSeconds) * 100.0) % 100);
    }
  }
