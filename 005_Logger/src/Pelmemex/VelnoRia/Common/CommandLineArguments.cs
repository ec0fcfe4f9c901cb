/*
 * Parses an argument array into named options and numbered positional values, with lower-cased
 * keys, and answers lookups through optional long-to-short aliases. Each argument is split on a
 * leading "-", "--" or "/" and on "=" or ":", so "-out=a.txt", "/out:a.txt" and "-out a.txt" all
 * set option "out". An option with no value becomes "true", and bare values go to "$0", "$1" and
 * so on. Quotes at either end of a value are stripped, and the first value given for a key wins.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Specialized;

namespace Pelmemex.VelnoRia.Common
{
  public class CommandLineArguments
  {
    #region Instance Variables
    private StringDictionary options = new StringDictionary();
    private int positionArgumentsCount = 0;
    private Regex optionEx = new Regex("^-{1,2}|^/|=|:",
                        RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// Captures the text between one optional leading and one optional trailing quote, so "\"a b\""
    /// becomes "a b".
    /// </summary>
    private Regex valueEx = new Regex("^['\"]?(.*?)['\"]?$",
                        RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private Regex filePathWithDriveEx = new Regex("^['\"]?[a-zA-Z]:(.*?)['\"]?$",
                        RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private StringDictionary positionArguments = new StringDictionary();
    private StringDictionary alias = new StringDictionary();

    #endregion

    #region Public Properties
    public bool HasPositionArguments
    {
      get { return positionArgumentsCount > 0; }
    }

    public int NumberOfPositionArguments
    {
      get { return positionArgumentsCount; }
    }


    /// <summary>
    /// Tries the lower-cased name first; if that yields null or empty and the name is a long alias,
    /// it tries the short form, and it returns null when neither key exists.
    /// </summary>
    public string this[string option]
    {
      get
      {
        string result = string.Empty;
        string optionName = option.ToLower();
        result = options[optionName];

        if (string.IsNullOrEmpty(result))
        {
          if (alias != null && alias.ContainsKey(optionName))
          {
            string shortForm = alias[optionName];
            result = options[shortForm];
          }
        }
        return result;
      }
    }

    #endregion

    #region Constructors
    public CommandLineArguments(string[] args)
    {
      Parse(args);
    }
    #endregion

    public void Parse(string[] args)
    {
      string option = null;
      foreach (string arg in args)
      {
        string[] parts;
        // A value such as "C:\dir" would otherwise split at its colon into option "c"; matching it
        // first keeps it whole as a value.
        if (filePathWithDriveEx.IsMatch(arg))
        {
          parts = new string[1] { arg };
        }
        else
        {
          parts = optionEx.Split(arg, 3);
        }
        switch (parts.Length)
        {
          case 1:
            if (option != null)
            {
              string value = parts[0];
              SetValue(option, value);
              option = null;
            }
            else
            {
              string value = parts[0];
              string positionKey = "$" + positionArgumentsCount;
              ++positionArgumentsCount;
              SetPositionArgumentsValue(positionKey, value);
            }
            break;
          // Either a bare marker such as "-v" or "name=value" without one; a still-pending option
          // is first recorded as "true".
          case 2:
            if (option != null)
            {
              SetOption(option);
            }
            if (parts[0].Length == 0)
            {
              option = parts[1];
            }
            else
            {
              SetValue(parts[0], parts[1]);
              option = null;
            }
            break;
          case 3:
            if (option != null)
            {
              SetOption(option);
            }
            option = parts[1];
            string value1 = parts[2];
            SetValue(option, value1);
            option = null;
            break;
        }
      }
      // An option that ends the list with no value after it becomes "true".
      if (option != null)
      {
        SetOption(option);
      }
    }

    public void SetAlias(string[] longOptionNames, string[] shortOptionNames)
    {
      for (int i = 0; i < longOptionNames.Length; i++)
      {
        alias.Add(longOptionNames[i].ToLower(), shortOptionNames[i].ToLower());
      }
    }

    public string PositionArguments(string positionKey)
    {
      return this.positionArguments[positionKey];
    }

    /// <summary>
    /// Reverse alias lookup by linear scan; returns a long name mapped to the short form, or an
    /// empty string when none is mapped.
    /// </summary>
    private string GetLongForm(string shortForm)
    {
      foreach (DictionaryEntry entry in alias)
      {
        if (shortForm == (string)entry.Value)
        {
          return (string)entry.Key;
        }
      }
      return string.Empty;
    }

    private void SetOption(string option)
    {
      string name = option.ToLower();

      if (!options.ContainsKey(name))
      {
        options.Add(name, "true");
      }
    }

    /// <summary>
    /// Keeps only the first value for a name, so "-x=1 -x=2" leaves x as "1".
    /// </summary>
    private void SetValue(string option, string value)
    {
      string name = option.ToLower();
      if (!options.ContainsKey(name))
      {
        value = valueEx.Replace(value, "$1");
        options.Add(name, value);
      }
    }

    private void SetPositionArgumentsValue(string positionKey, string value)
    {
      if (!this.positionArguments.ContainsKey(positionKey))
      {
        value = valueEx.Replace(value, "$1");
        this.positionArguments.Add(positionKey, value);
      }
    }

    /// <summary>
    /// Returns true at the first parsed option whose name is neither in validOptions (compared
    /// lower-cased) nor a short alias whose long form is in it; with no options parsed it returns
    /// false.
    /// </summary>
    public bool ContainsInvalidOptions(string[] validOptions)
    {
      foreach (DictionaryEntry entry in options)
      {
        string argKey = (string)entry.Key;
        bool correctOption = false;
        foreach (string key in validOptions)
        {
          if (key.ToLower() == argKey)
          {
            correctOption = true;
            break;
          }
        }

        bool correctOptionWithLongKey = false;
        if (!correctOption)
        {
          string longKey = GetLongForm(argKey);
          if (!String.IsNullOrEmpty(longKey))
          {
            foreach (string key in validOptions)
            {
              if (key.ToLower() == longKey)
              {
                correctOptionWithLongKey = true;
                break;
              }
            }
          }
        }

        if (!correctOption && !correctOptionWithLongKey)
        {
          return true;
        }
      }
      return false;
    }
  }
}
