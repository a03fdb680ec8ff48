using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Linq;

namespace VelnoVel.Resources
{
    /// <summary>
    /// Resource manager that looks a string up in ResourceProvider first, then in a factory-made
    /// manager, then in its own embedded resources.
    /// </summary>
    public class MyResourceManager : ResourceManager
    {
        private const string SharedToken = "[## SHARED ##]";
        private static readonly Dictionary<string, string> _sqlSystemEnglishMessages;

        readonly string _baseName;

        /// <summary>
        /// The English SQL templates are filled once per type, so every instance shares the same
        /// read-only table.
        /// </summary>
        static MyResourceManager()
        {
            _sqlSystemEnglishMessages = new Dictionary<string, string>();
            InitializeSQLSystemEnglishMessages();
        }

        public MyResourceManager(string baseName, Assembly assembly)
            : base(baseName, assembly)
        {
            _baseName = baseName;
        }

        public IResourceProvider ResourceProvider { get; set; }

        public IResourceManagerFactory ResourceManagerFactory { get; set; }

        /// <summary>
        /// Lookup order: provider, then factory, then base; a null or empty result from one level
        /// moves on to the next. Only the base lookup is used when no factory is set.
        /// </summary>
        public override string GetString(string name, CultureInfo culture)
        {
            string resourceString = null;
            if (ResourceProvider != null)
            {
                resourceString = ResourceProvider.GetString(name, culture);
            }
            if (string.IsNullOrEmpty(resourceString))
            {
                if (ResourceManagerFactory != null)
                {
                    resourceString = ResourceManagerFactory.Create().GetString(name, culture);
                }
                else
                {
                    resourceString = base.GetString(name, culture);
                }

            }
            return resourceString;
        }


        private static void InitializeSQLSystemEnglishMessages()
        {
            //513 A column insert or update conflicts with a rule imposed by a previous CREATE RULE statement. The statement was terminated. The conflict occurred in database '%.*ls', table '%.ls', column '%.ls'. 
            //I.E. A column insert or update conflicts with a rule imposed by a previous CREATE RULE statement. The statement was terminated. The conflict occurred in database '{0}', table '{1}', column '{2}'.
            _sqlSystemEnglishMessages.Add("513", "A column insert or update conflicts with a rule imposed by a previous CREATE RULE statement. The statement was terminated. The conflict occurred in database '{0}', table '{1}', column '{2}'.");

            //547 The %ls statement conflicted with the %ls constraint "%.*ls". The conflict occurred in database "%.*ls", table "%.*ls"%ls%.*ls%ls. 
            //I.E. The {0} statement conflicted with the {1} constraint "{2}". The conflict occurred in database "{3}", table "{4}", column '{5}'
            _sqlSystemEnglishMessages.Add("547", "The {0} statement conflicted with the {1} constraint \"{2}\". The conflict occurred in database \"{3}\", table \"{4}\", column '{5}'");


        }

        /// <summary>
        /// Returns the support-desk suffix for codes like "E1234" or "W0042": leading E and W
        /// letters are trimmed and a value from 1 to 4999 gets the suffix. Codes starting with "I",
        /// 5000 and above, zero, negatives or non-numeric codes get an empty string.
        /// </summary>
        string AppendContactHelpDeskIfInfrastructureError(string name)
        {
            if (name.StartsWith("I", StringComparison.OrdinalIgnoreCase)) return string.Empty; // no support desk needed for internal messages
            int intValue;
            // TrimStart removes every leading E or W in any order, so "EW12" parses as 12.
            if (Int32.TryParse(name.TrimStart('E', 'W'), out intValue))
            {
                if (intValue < 5000 && intValue > 0)
                {
                    // append contact helpdesk for infrastructure errors
                    return "\r" + "Please contact your support desk.";
                }
                else
                {
                    // custom error e.g. Code5123
                    return string.Empty;
                }
            }
            else
            {
                // custom error e.g. CodeX5123
                return string.Empty;
            }
        }

        /// <summary>
        /// Takes a message of the form "code: text". Numeric codes are treated as SQL Server errors
        /// and anything else as a resource key. For example "547: The INSERT statement ..." is
        /// looked up as resource "SQL547" and has its arguments copied from the original text.
        /// </summary>
        private string FormatDatabaseMessage(string name, CultureInfo culture)
        {
            string resourceString;
            string messageCode  = GetSyneDexMessageCode(name);
            if (IsSQLServerMessage(messageCode))
            {
                string message;
                // Codes -2, 11 and 1205 replace the whole message with the heavy-load text when
                // that resource exists.
                if (TryIsDbServerUnderHeavyLoad(messageCode, culture, out message))
                {
                    resourceString = message;
                }
                else
                {
                    string templateMessage;

                    // Just read from memory, of the most commonly messages.
                    if (!_sqlSystemEnglishMessages.TryGetValue(messageCode, out templateMessage))
                    {
                        // The message code could not be found in the pre-defined sql system messages.

                        return name;
                    }

                    // Localised SQL templates are stored under the "SQL" prefix, so the shown code
                    // is "SQL547: ..." and not "547: ...".
                    messageCode = "SQL" + messageCode;
                    string localisedTemplate = base.GetString(messageCode, culture);
                    if (localisedTemplate == null)
                    {
                        // No localised template for this code, so the original message is kept.
                        return name;
                    }
                    message = messageCode + ": " + InsertArguments(name, templateMessage, localisedTemplate);

                    resourceString = message;
                }
            }
            else
            {
                resourceString = base.GetString(messageCode, culture);
                resourceString = messageCode + ": " + resourceString;
            }

            return resourceString;
        }

        /// <summary>
        /// Formats a resource string.
        /// </summary>
        /// <param name="name">The name of the resource.</param>
        /// <param name="culture">The culture for the resource.</param>
        /// <param name="resourceString">The original resource string.</param>
        /// <returns>The formatted resource string.</returns>
        private string FormatResourceString(string name, CultureInfo culture, string resourceString)
        {
            // The base name suffix decides the formatting: "Strings" resources are returned as-is
            // and "DatabaseMessages" are parsed as server messages. The Strings check runs first
            // and wins when both would match.
            if (_baseName.EndsWith("Strings", StringComparison.Ordinal))
            {
                return resourceString;
            }

            if (_baseName.EndsWith("DatabaseMessages", StringComparison.Ordinal))
            {
                return FormatDatabaseMessage(name, culture);
            }

            if (resourceString != null)
            {
                // Values starting with "##" have the leading '#' characters stripped and no "name:
                // " prefix, and the support suffix is still added.
                if (!resourceString.StartsWith("##", StringComparison.OrdinalIgnoreCase))
                {
                    return String.Format("{0}: {1}{2}", name, resourceString, AppendContactHelpDeskIfInfrastructureError(name));
                }
                return string.Format("{0}{1}", resourceString.TrimStart('#'), AppendContactHelpDeskIfInfrastructureError(name));
            }
            return null;
        }

        /// <summary>
        /// Returns the text before the first ':'. With no colon it returns an empty string, which
        /// then fails the numeric check.
        /// </summary>
        private string GetSyneDexMessageCode(string databaseMessage)
        {
            int codeEnd = databaseMessage.IndexOf(":", StringComparison.Ordinal);
            if (codeEnd < 0)
                return string.Empty;

            string messageCode = databaseMessage.Substring(0, codeEnd);
            return messageCode;
        }


        /// <summary>
        /// Recovers the argument values by splitting the original message on the literal parts of
        /// the English template. The text between those parts becomes the format arguments for the
        /// localised string.
        /// </summary>
        private string InsertArguments(string originalMessage, string templateMessage, string resourceString)
        {
            // Formats the resource string with the arguments extracted from the original message.
            string[] delimiters = new[] { "{0}", "{1}", "{2}", "{3}", "{4}", "{5}" };

            if (resourceString.IndexOf("{0}", StringComparison.Ordinal) < 0)
            {
                // no replacement tokens used in the message
                return resourceString;
            }

            // For template "A{0}B{1}C" the parts are "A","B","C". Splitting "AxByC" on them gives
            // "","x","y","", and the first and last entries are dropped to leave x and y.
            string[] templateArg = templateMessage.Split(delimiters, StringSplitOptions.None);
            string[] originalArg = originalMessage.Split(templateArg, StringSplitOptions.None);


            // With fewer than three pieces no argument was recovered, so the localised text is
            // returned unformatted.
            if ((originalArg.Length - 2) < 1)
            {
                return resourceString;
            }

            string[] formaterArg = new string[originalArg.Length - 2];

            for (int i = 1; i < originalArg.Length - 1; ++i)
            {
                formaterArg[i - 1] = originalArg[i];
            }

            string resultMessage;
            try
            {
                resultMessage = string.Format(CultureInfo.CurrentCulture, resourceString, formaterArg);
            }
            catch (FormatException)
            {
                // Not all '{' in 'UserMessage' may be token replacements
                var totalExpectedArguments = resourceString.Split('{').Length - 1;
                // A count of zero means the arguments match the number of '{' characters, so the
                // FormatException has some other cause and is rethrown.
                int argumentExcess = formaterArg.Length - totalExpectedArguments;
                if (argumentExcess == 0)
                    throw;
                if (argumentExcess > 0)
                {
                    // Discard the exceeded parameters(s)
                    formaterArg = formaterArg.Where((val, idx) => idx < argumentExcess).ToArray();
                    resultMessage = string.Format(CultureInfo.CurrentCulture, resourceString, formaterArg);

                }
                else
                {
                    // Missing parameters, at the end
                    int oldFormatArgCount = formaterArg.Length;
                    // argumentExcess is negative here, so the array grows. For example 2 arguments
                    // against 4 braces resizes to 4, with the two new slots set to empty strings.
                    int newFormatArgCount = oldFormatArgCount - argumentExcess;
                    Array.Resize(ref formaterArg, newFormatArgCount);

                    for (int i = oldFormatArgCount; i <= newFormatArgCount - 1; ++i)
                    {
                        formaterArg[i] = string.Empty;
                    }
                    resultMessage = string.Format(CultureInfo.CurrentCulture, resourceString, formaterArg);
                }
            }
            return resultMessage;


        }

        private bool IsSQLServerMessage(string messageCode)
        {
            int returnValue;
            return int.TryParse(messageCode, out returnValue);
        }


        private bool TryIsDbServerUnderHeavyLoad(string messageCode, CultureInfo culture, out string message)
        {
            // Only called after IsSQLServerMessage succeeds, so Parse does not throw on format. A
            // code outside the int range is rejected earlier by TryParse.
            int intCode = int.Parse(messageCode, CultureInfo.InvariantCulture);
            message = null;
            if ((intCode == -2 || intCode == 11) || intCode == 1205)
            {
                message = base.GetString("ServerUnderHeavyLoad", culture);
            }
            return (message != null);
        }


    }
}
