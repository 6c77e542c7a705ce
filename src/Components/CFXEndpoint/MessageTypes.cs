namespace MultiPlug.Ext.CFX.Components.CFXEndpoint
{
    using System;
    using System.Linq;
    using System.Text;
    using global::CFX;

    /// <summary>
    /// The CFX message types an endpoint can publish, known by their spaced names.
    /// </summary>
    public static class MessageTypes
    {
        public static Type[] All { get; } = typeof(CFXMessage).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(CFXMessage)) && !t.IsAbstract).ToArray();

        public static Type Find(string theName)
        {
            return All.FirstOrDefault(t => AddSpacesToSentence(t.Name, true) == theName);
        }

        /// <summary>
        /// "WorkStarted" gives "Work Started". With thePreserveAcronyms "CFXMessage" gives
        /// "CFX Message", without it "C F X Message".
        /// </summary>
        public static string AddSpacesToSentence(string theText, bool thePreserveAcronyms)
        {
            var Spaced = new StringBuilder();
            for (int i = 0; i < theText.Length; i++)
            {
                if (i > 0 && char.IsUpper(theText[i]) && theText[i - 1] != ' ')
                {
                    bool AfterUpper = char.IsUpper(theText[i - 1]);
                    bool BeforeLower = i + 1 < theText.Length && char.IsLower(theText[i + 1]);
                    if (!AfterUpper || !thePreserveAcronyms || BeforeLower)
                    {
                        Spaced.Append(' ');
                    }
                }
                Spaced.Append(theText[i]);
            }
            return Spaced.ToString();
        }
    }
}
