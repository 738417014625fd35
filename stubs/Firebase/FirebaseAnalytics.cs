// Stand-in for Firebase Analytics (namespace Firebase.Analytics): events with parameters and user
// properties, each reported as an "[analytics] firebase ..." line.
using System;
using System.Globalization;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string Name;
        internal readonly string Value;

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        /// <summary>
        /// Numbers become invariant-culture text here, so a long and the same digits passed as a
        /// string print alike; Firebase keeps them as numeric values.
        /// </summary>
        public Parameter(string parameterName, long parameterValue)
            : this(parameterName, parameterValue.ToString(CultureInfo.InvariantCulture)) { }

        public Parameter(string parameterName, double parameterValue)
            : this(parameterName, parameterValue.ToString(CultureInfo.InvariantCulture)) { }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Console.WriteLine("[analytics] firebase " + name + string.Concat(parameters.Select(p => " " + p.Name + "=" + p.Value)));
        }

        public static void SetUserProperty(string name, string property)
        {
            Console.WriteLine("[analytics] firebase user " + name + "=" + property);
        }
    }
}
