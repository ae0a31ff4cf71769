/*
 * Runs a line-driven console session against one PortalClient. Each line from standard input is
 * split into words, and blank lines and lines whose first word starts with # are skipped. The
 * trimmed line is echoed after "> ", and the first word picks a PortalClient call whose returned
 * lines are printed. The same client serves every line, so whatever one command opens or selects
 * is still there for the next. A wrong word count prints a usage line instead of calling the
 * client, and Main returns 0 once input ends.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Welririx.Core.SecurityModel;
using Welririx.UI.Web;

namespace Welririx.Contract.Example
{
    /// <summary>
    /// The example host: plays the browser and the portal's menus, one command a line from standard input.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // Both encodings leave out the byte order mark, so the output starts with the first
            // echoed line.
            Console.InputEncoding = new UTF8Encoding(false);
            Console.OutputEncoding = new UTF8Encoding(false);
            PortalClient client = new PortalClient(new User("demo", 10678));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                List<string> words = Split(line);
                // The # test is made on the first word after quotes are removed, so a line
                // starting with "#x" is skipped too.
                if (words.Count == 0 || words[0].StartsWith("#"))
                    continue;
                Console.WriteLine("> " + line.Trim());
                foreach (string output in Run(client, words))
                    Console.WriteLine(output);
            }
            return 0;
        }

        private static IEnumerable<string> Run(PortalClient client, List<string> words)
        {
            // Words from the third on are joined with single blanks, so set name a   b passes "a
            // b", while blanks inside quotes survive: set name "a   b" passes them as typed.
            string rest = words.Count > 2 ? string.Join(" ", words.GetRange(2, words.Count - 2)) : "";
            // Only the command word is lowered; control names and values reach the client as
            // typed.
            switch (words[0].ToLower())
            {
                case "open":
                    // With exactly two words, GetRange(2, 0) gives an empty list, so the applet
                    // opens with no arguments.
                    return words.Count < 2 ? Usage("open <AppletClass> [args]") : client.Open(words[1], Arguments(words.GetRange(2, words.Count - 2)));
                case "set":
                    // With only the control name given, rest is empty and the control is set to
                    // the empty string.
                    return words.Count < 2 ? Usage("set <control> <value>") : client.Set(words[1], rest);
                case "click":
                    return words.Count != 2 ? Usage("click <button>") : client.Click(words[1]);
                case "select":
                    return words.Count != 3 ? Usage("select <grid|tree> <key|nodeId>") : client.Select(words[1], words[2]);
                case "expand":
                    return words.Count != 3 ? Usage("expand <tree> <nodeId>") : client.Expand(words[1], words[2]);
                case "menu":
                    return words.Count < 4 ? Usage("menu <tree> <nodeId> <menu text>") : client.Menu(words[1], words[2], string.Join(" ", words.GetRange(3, words.Count - 3)));
                case "tab":
                    return words.Count != 3 ? Usage("tab <tabControl> <tabPage>") : client.Tab(words[1], words[2]);
                case "edit":
                    return words.Count != 3 ? Usage("edit <grid> <key>") : client.Edit(words[1], words[2]);
                case "update":
                    // The update still runs when no word after the key holds an =, with an empty
                    // dictionary.
                    return words.Count < 4 ? Usage("update <grid> <key> <col>=<value>...") : client.Update(words[1], words[2], Pairs(words, 3));
                case "delete":
                    return words.Count != 3 ? Usage("delete <grid> <key>") : client.Delete(words[1], words[2]);
                case "answer":
                    return words.Count != 2 ? Usage("answer <Yes|No|OK>") : client.Answer(words[1]);
                case "close":
                    return client.Close();
                case "show":
                    return new[] { client.Show() };
                case "record":
                    return words.Count < 3 ? Usage("record <Class> <Prop.Path>=<value>...") : client.Record(words[1], Pairs(words, 2));
            }
            return Usage("commands: open set click select expand menu tab edit update delete answer close show record");
        }

        private static IEnumerable<string> Usage(string usage)
        {
            return new[] { "usage: " + usage };
        }

        /// <summary>Host arguments: a whole number is an int, true or false a bool, the rest text.</summary>
        private static object[] Arguments(List<string> words)
        {
            object[] args = new object[words.Count];
            for (int i = 0; i < words.Count; i++)
            {
                int number;
                bool flag;
                // int is tried before bool, so "1" becomes 1, "True" or "false" become bools, and
                // "1.5" stays text.
                if (int.TryParse(words[i], out number))
                    args[i] = number;
                else if (bool.TryParse(words[i], out flag))
                    args[i] = flag;
                else
                    args[i] = words[i];
            }
            return args;
        }

        private static Dictionary<string, string> Pairs(List<string> words, int start)
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            for (int i = start; i < words.Count; i++)
            {
                int equals = words[i].IndexOf('=');
                // equals > 0 drops words with no = or with nothing before it. The split is at the
                // first =, so "a=b=c" gives a → "b=c", and a repeated column keeps its last value.
                if (equals > 0)
                    pairs[words[i].Substring(0, equals)] = words[i].Substring(equals + 1);
            }
            return pairs;
        }

        /// <summary>Words split on blanks; double quotes keep blanks in a word, "" is the empty word.</summary>
        private static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            // word stays null until a character or a quote starts a word, which is how "" yields
            // one empty word while runs of blanks yield none.
            StringBuilder word = null;
            bool quoted = false;
            foreach (char c in line)
            {
                if (c == '"')
                {
                    // A quote only toggles the mode, so quotes may sit mid-word: ab"c d"e is the
                    // single word abc de, and an unclosed quote runs to the end of the line.
                    quoted = !quoted;
                    word = word ?? new StringBuilder();
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (word != null)
                        words.Add(word.ToString());
                    word = null;
                }
                else
                    (word = word ?? new StringBuilder()).Append(c);
            }
            if (word != null)
                words.Add(word.ToString());
            return words;
        }
    }
}
