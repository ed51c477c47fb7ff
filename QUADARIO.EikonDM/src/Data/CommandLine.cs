using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Data
{
    /// <summary>
    /// This class represents command line.
    /// </summary>
    public class CommandLine
    {
        private readonly Dictionary<string, string> _parameters;

        /// <summary>
        /// Create a new instance of command line.
        /// </summary>
        internal CommandLine()
        {
            _parameters = new Dictionary<string, string>();
        }

        /// <summary>
        /// Determines whether if the command line contain parameter's keyname 
        /// </summary>
        /// <param name="keyName">the keyname of parameter</param>
        /// <returns>true if the command line contain the parameter keyname else false</returns>
        internal bool ContainParameterName(string keyName)
        {
            return _parameters.ContainsKey(keyName);
        }

        /// <summary>
        /// Add a parameter to the pair.
        /// </summary>
        /// <param name="name">The parameter's name.</param>
        /// <param name="value">The parameter's value.</param>
        internal void AddParameter(string name, string value)
        {
            // A repeated name overwrites, so the last value given for a parameter wins.
            if (_parameters.ContainsKey(name))
            {
                _parameters[name] = value;
            }
            else
            {
                _parameters.Add(name, value);
            }
        }


        /// <summary>
        /// Splits the command line on spaces outside of quotes.
        /// </summary>
        /// <param name="inputCommandline">The command line.</param>
        /// <returns>The converted list</returns>
        private List<string> GetList(string inputCommandline)
        {
            // Matches runs of spaces followed by an even number of quotes, i.e. spaces outside
            // quoted text. Example: a b="c d" becomes a;EDM;b="c d" and splits into two items.
            const string pattern = @"[ ]+(?=([^""]*""[^""]*"")*[^""]*$)";
            const string replacement = ";EDM;";
            var regex = new Regex(pattern, RegexOptions.Compiled);

            var argumentsStr = regex.Replace(inputCommandline, replacement);

            const string rule = ";EDM;";

            // Empty entries are dropped, so leading or trailing spaces give no blank items; an
            // input already containing ";EDM;" is split there too.
            return argumentsStr.Split(new[] { rule }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        internal string[] GetArray(string inputCommandline)
        {
            var modeledList = GetList(inputCommandline);

            // A line with at most one item (typically just the executable) yields null, not an
            // empty array.
            if (modeledList.Count <= 1)
            {
                return null;
            }

            // The first item is removed only when it names the executable; otherwise it is kept as
            // an argument.
            if (modeledList.First().IndexOf("EikonDM", System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                modeledList.RemoveAt(0);
            }

            return modeledList.ToArray();
        }

        internal void AddParameterFromString(string parametersStr)
        {
            var argumentsList = GetList(parametersStr);
            
            // Splits on the first '=' only, so values may contain '='. Example: _x=a=b gives name
            // "_x", value "a=b"; items without '=' are ignored.
            var commandWithParameterArray = from t in argumentsList let tempArray = new[] { "=" } select t.Split(tempArray, 2, System.StringSplitOptions.None);

            foreach (var parameter in commandWithParameterArray.Where(parameter => parameter.Length == 2))
            {
                AddParameter(parameter[0], parameter[1]);
            }
        }

        /// <summary>
        /// Gets the command line string.
        /// </summary>
        /// <returns>The command line string.</returns>
        internal string GetString()
        {
            // Pairs come out in dictionary enumeration order, joined by single spaces, with values
            // left as stored including any quotes.
            var commandLine = _parameters.Aggregate(string.Empty, (current, parameter) =>
                current +
                (!string.IsNullOrWhiteSpace(current) ? " " : string.Empty) +
                parameter.Key + "=" + parameter.Value);
            return commandLine;
        }

        internal string[] GetStringArray()
        {
            // Same pairs as GetString but one "name=value" per element.
            return _parameters.Select(item => string.Format("{0}={1}", item.Key, item.Value)).ToArray();
        }
    }
}
