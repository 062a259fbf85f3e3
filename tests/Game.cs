using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One game process: the host loaded in its own context, so the game's statics start fresh,
    /// playing typed commands over a data folder that a later game may reuse.
    /// </summary>
    public sealed class Game : AssemblyLoadContext
    {
        private static readonly string[] GameAssemblies = { "Host", "Game", "Stubs" };
        private readonly StringWriter _output = new StringWriter();

        public Game(string dataPath = null, string language = "en_US.UTF-8")
        {
            DataPath = dataPath ?? Directory.CreateTempSubdirectory("tripeaks-test").FullName;
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("LC_ALL", null);
            Environment.SetEnvironmentVariable("LC_MESSAGES", null);
            Environment.SetEnvironmentVariable("LANG", language);
        }

        public string DataPath { get; }
        public string Output => _output.ToString();

        protected override Assembly Load(AssemblyName name)
        {
            return GameAssemblies.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }

        /// <summary>A type of the game or its stand-ins, as this game loaded it.</summary>
        public Type Type(string fullName)
        {
            return GameAssemblies.Select(a => LoadFromAssemblyName(new AssemblyName(a)).GetType(fullName)).First(a => a != null);
        }

        /// <summary>The test's own call: a Development build, where the debug panel works.</summary>
        public Game Development()
        {
            var buildState = Type("Assets.Scripts.Static").GetProperty("BuildState").GetValue(null);
            buildState.GetType().GetField("ActiveBuildMode").SetValue(buildState, 0);
            return this;
        }

        /// <summary>Runs the host once with the options, from its start to the end of the commands;
        /// each command may read what was printed before it.</summary>
        public string Play(IEnumerable<string> commands, params string[] args)
        {
            var console = Console.Out;
            Console.SetOut(_output);
            try
            {
                var run = Type("Host.Program").GetMethod("Run");
                run.Invoke(null, new object[] { args.Length > 0 ? args : new[] { "--seed", "1" }, new CommandReader(commands) });
            }
            finally
            {
                Console.SetOut(console);
                File.WriteAllText(Path.Combine(DataPath, "output.log"), Output);
            }
            return Output;
        }

        public string Play(string script, params string[] args) => Play(script.Split('\n'), args);

        /// <summary>The last show's lines.</summary>
        public List<string> Shown
        {
            get
            {
                var lines = Output.Split('\n').Select(a => a.TrimEnd('\r')).ToList();
                var start = lines.FindLastIndex(a => a.StartsWith("screen: "));
                return lines.Skip(start).TakeWhile((a, i) => i == 0 || a.StartsWith("  ")).ToList();
            }
        }

        public string ShownLine(string prefix) => Shown.FirstOrDefault(a => a.StartsWith("  " + prefix));

        /// <summary>Saved data as an earlier game would have left it.</summary>
        public Game Saved(params string[] keysAndValues)
        {
            var prefs = new Dictionary<string, string>();
            for (var i = 0; i < keysAndValues.Length; i += 2)
            {
                prefs[keysAndValues[i]] = keysAndValues[i + 1];
            }
            File.WriteAllText(Path.Combine(DataPath, "playerprefs.json"), System.Text.Json.JsonSerializer.Serialize(prefs));
            return this;
        }

        public Dictionary<string, string> Prefs()
        {
            var file = Path.Combine(DataPath, "playerprefs.json");
            return System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
        }

        /// <summary>From the menu to the level the map has selected, past the tutorial.</summary>
        public static readonly string[] StartLevel = { "click Levels", "click Center/Level1/Preview", "wait 0.5", "show" };

        /// <summary>Plays one-rank moves while there are any, else draws, until the level ends or
        /// the condition holds; then shows.</summary>
        public IEnumerable<string> Greedy(Func<Game, bool> until = null, int maxMoves = 80)
        {
            for (var i = 0; i < maxMoves; i++)
            {
                yield return "show";
                if (until != null && until(this))
                {
                    yield break;
                }
                var move = NextMove();
                if (move == null)
                {
                    yield break;
                }
                yield return move;
                yield return "wait 0.7";
            }
        }

        public string NextMove()
        {
            var field = Shown.Where(a => a.StartsWith("  field:")).SelectMany(a => a.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1)).ToList();
            var baseTop = ShownLine("base:")?.Split(' ').Last();
            if (baseTop == null || field.Count == 0 || Shown.Any(a => a.Contains("WonState") || a.Contains("LostState")))
            {
                return null;
            }
            var rank = Rank(baseTop);
            var playable = field.FirstOrDefault(a => !a.Contains("##") && Math.Abs(Rank(a) - rank) % 12 == 1);
            if (playable != null)
            {
                return "card " + playable.Split(':')[0];
            }
            return ShownLine("remainder: 0") == null ? "card remainder" : null;
        }

        public static int Rank(string card) => int.Parse(Regex.Match(card.Split(':')[1], @"^[a-z](\d+)").Groups[1].Value);

        /// <summary>Greedy deals, played again after each loss, until one is won; the given tap, if
        /// any, is typed while the win animation runs.</summary>
        public IEnumerable<string> WinLevel(int maxDeals = 12, string tapWhileWinning = null)
        {
            for (var deal = 0; deal < maxDeals; deal++)
            {
                foreach (var command in Greedy())
                {
                    yield return command;
                }
                if (tapWhileWinning != null && ShownLine("field:") == null)
                {
                    yield return tapWhileWinning;
                }
                yield return "wait 6";
                yield return "show";
                if (ShownLine("button Level/WonState/Continue") != null)
                {
                    yield break;
                }
                yield return "click LostState/PlayAgain";
                yield return "wait 0.5";
            }
        }

        private sealed class CommandReader : TextReader
        {
            private readonly IEnumerator<string> _commands;

            public CommandReader(IEnumerable<string> commands)
            {
                _commands = commands.GetEnumerator();
            }

            public override string ReadLine() => _commands.MoveNext() ? _commands.Current : null;
        }
    }
}
