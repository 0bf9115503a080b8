// Stand-in for System.Management.Automation (Windows PowerShell, a Windows host, not available here).
// Runs commands added with AddCommand/AddParameter and one-line scripts added with AddScript (a pipeline of
// commands with named, switch and positional parameters, quoted with ' or "), through the cmdlets in Cmdlets.cs.
// A failing command writes an ErrorRecord to Streams.Error and yields nothing, as a non-terminating error does.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace System.Management.Automation
{
    public sealed class PowerShell : IDisposable
    {
        PowerShell()
        {
        }

        public PSCommand Commands { get; } = new PSCommand();

        public PSDataStreams Streams { get; } = new PSDataStreams();

        public static PowerShell Create() => new PowerShell();

        public PowerShell AddCommand(string cmdlet)
        {
            Commands.Items.Add(new Command(cmdlet));
            return this;
        }

        public PowerShell AddParameter(string parameterName, object value)
        {
            Commands.Items.Last().Parameters[parameterName] = value;
            return this;
        }

        public PowerShell AddScript(string script)
        {
            Commands.Items.Add(new Command(null) { Script = script });
            return this;
        }

        public Collection<PSObject> Invoke()
        {
            List<object> pipe = new List<object>();
            foreach (Command command in Commands.Items)
            {
                pipe = command.Script == null ? Run(command, pipe) : Parse(command.Script).Aggregate(pipe, (input, c) => Run(c, input));
            }
            return new Collection<PSObject>(pipe.Select(o => o as PSObject ?? new PSObject(o)).ToList());
        }

        /// <summary>
        /// Does nothing, while the real Dispose also closes the runspace that the instance created
        /// for itself.
        /// </summary>
        public void Dispose()
        {
        }

        List<object> Run(Command command, List<object> input)
        {
            try
            {
                return Cmdlets.Run(command, input, Streams).ToList();
            }
            catch (Exception e)
            {
                // Every exception, including an unknown command or an unparsable argument, becomes
                // an error record here, whereas the real Invoke throws terminating errors such as
                // CommandNotFoundException to the caller.
                Streams.Error.Add(new ErrorRecord(e));
                return new List<object>();
            }
        }

        // One line of script: commands split at | and words at blanks, outside quotes.
        static List<Command> Parse(string script)
        {
            List<Command> commands = new List<Command>();
            List<(string text, bool quoted)> words = new List<(string, bool)>();
            StringBuilder word = new StringBuilder();
            bool inWord = false, quoted = false;
            char quote = '\0';

            void EndWord()
            {
                if (inWord)
                {
                    words.Add((word.ToString(), quoted));
                }
                word.Clear();
                inWord = quoted = false;
            }

            void EndCommand()
            {
                EndWord();
                if (words.Count > 0)
                {
                    commands.Add(Command.FromWords(words));
                }
                words = new List<(string, bool)>();
            }

            for (int i = 0; i < script.Length; i++)
            {
                char c = script[i];
                // Text inside double quotes is taken literally here, whereas real PowerShell
                // expands $variables and backtick escapes there and reads a doubled double quote
                // as one quote; only the doubled single quote below is unescaped.
                if (quote != '\0')
                {
                    if (c != quote)
                    {
                        word.Append(c);
                    }
                    else if (quote == '\'' && i + 1 < script.Length && script[i + 1] == '\'')
                    {
                        word.Append(script[++i]);
                    }
                    else
                    {
                        quote = '\0';
                    }
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                    inWord = quoted = true;
                }
                else if (c == '|')
                {
                    EndCommand();
                }
                else if (char.IsWhiteSpace(c))
                {
                    EndWord();
                }
                else
                {
                    word.Append(c);
                    inWord = true;
                }
            }
            EndCommand();
            return commands;
        }
    }

    public sealed class PSCommand
    {
        internal List<Command> Items { get; } = new List<Command>();

        public void Clear() => Items.Clear();
    }

    internal sealed class Command
    {
        internal Command(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        internal string Script { get; set; }

        internal Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal List<string> Positional { get; } = new List<string>();

        // "-Name value" is a named parameter, "-Name" before another -Name or at the end a switch, any other word positional.
        internal static Command FromWords(List<(string text, bool quoted)> words)
        {
            Command command = new Command(words[0].text);
            for (int i = 1; i < words.Count; i++)
            {
                if (!IsName(words[i]))
                {
                    command.Positional.Add(words[i].text);
                }
                else if (i + 1 < words.Count && !IsName(words[i + 1]))
                {
                    command.Parameters[words[i].text.Substring(1)] = words[++i].text;
                }
                else
                {
                    command.Parameters[words[i].text.Substring(1)] = true;
                }
            }
            return command;
        }

        static bool IsName((string text, bool quoted) word) => !word.quoted && word.text.Length > 1 && word.text[0] == '-';

        internal string Get(string parameter) => Parameters.TryGetValue(parameter, out object value) ? value?.ToString() : null;
    }
}
