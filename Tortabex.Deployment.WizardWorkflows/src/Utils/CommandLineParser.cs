using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Tortabex.Deployment.WizardWorkflows.Utils
{
  public class CommandLineParser
  {
    private Dictionary<String, String> Parameters;

    // Valid parameters forms:
    // {-,/,--}param{ ,=,:}((",')value(",'))
    // Examples: 
    // -param1 value1 --param2 /param3:"Test-:-work" 
    //   /param4=happy -param5 '--=nice=--'
    public CommandLineParser(string[] Args)
    {
      // Names are matched case-insensitively, so -Path and -PATH are one key.
      Parameters = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);

      // At most three parts: the leading dash or slash yields an empty first part, then the name,
      // then the value. Later = or : stay in the value, so /p:"a:b" keeps a:b.
      Regex Spliter = new Regex(@"^-{1,2}|^/|=|:", RegexOptions.IgnoreCase | RegexOptions.Compiled);

      // Strips at most one leading and one trailing quote, either kind, and needs no matching
      // pair.
      Regex Remover = new Regex(@"^['""]?(.*?)['""]?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

      String Parameter = null;
      String[] Parts;

      // Valid parameters forms:
      // {-,/,--}param{ ,=,:}((",')value(",'))
      // Examples: 
      // -param1 value1 --param2 /param3:"Test-:-work" 
      //   /param4=happy -param5 '--=nice=--'
      foreach (String Txt in Args)
      {
        // Try to split the string. Only a name starts with a dash or slash; any other text is a
        // value, kept whole even with a colon in it (C:\Program Files).
        if (Txt.StartsWith("-", StringComparison.Ordinal) || Txt.StartsWith("/", StringComparison.Ordinal))
          Parts = Spliter.Split(Txt, 3);
        else
          Parts = new String[] { Txt };

        // One part means a bare value, two a name with no value, three a name with an inline
        // value.
        switch (Parts.Length)
        {
          // Found a value (for the last parameter 
          // found (space separator))
          case 1:
            if (Parameter != null)
            {
              // The first value wins; a repeated name is ignored.
              if (!Parameters.ContainsKey(Parameter))
              {
                Parts[0] = Remover.Replace(Parts[0], "$1");
                Parameters.Add(Parameter, Parts[0]);
              }
              Parameter = null;
            }
            // else Error: no parameter waiting for a value (skipped)
            break;

          // Found just a parameter
          case 2:
            // The last parameter is still waiting. 
            // With no value, set it to true.
            if (Parameter != null)
            {
              // A name followed by another name is treated as a boolean switch set to "true".
              if (!Parameters.ContainsKey(Parameter)) Parameters.Add(Parameter, "true");
            }
            Parameter = Parts[1];
            break;

          // parameter with value. Found the form:
          // /param:"Test-:-work" 
          //   /param4=happy -param5 '--=nice=--'
          case 3:
            // The last parameter is still waiting. 
            // With no value, set it to true.
            if (Parameter != null)
            {
              if (!Parameters.ContainsKey(Parameter)) Parameters.Add(Parameter, "true");
            }

            Parameter = Parts[1];

            // Remove possible enclosing characters (",')
            if (!Parameters.ContainsKey(Parameter))
            {
              Parts[2] = Remover.Replace(Parts[2], "$1");
              Parameters.Add(Parameter, Parts[2]);
            }

            Parameter = null;
            break;
        }
      }
      // In case a parameter is still waiting
      if (Parameter != null)
      {
        if (!Parameters.ContainsKey(Parameter)) Parameters.Add(Parameter, "true");
      }
    }

    // Retrieve a parameter value if it exists 
    // (overriding C# indexer property)
    public string this[string param]
    {
      get
      {
        // A missing name gives an empty string, not null.
        return this[param, ""];
      }
    }

    public string this[string param, string defaultValue]
    {
      get
      {
        if(Parameters.ContainsKey(param))
          return Parameters[param];
        else
          return defaultValue;
      }
    }
  }
}
