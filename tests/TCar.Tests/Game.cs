using System.IO;
using System.Text.RegularExpressions;
using TCar.Play;
using Xunit;

namespace TCar.Tests
{
    // The game as the host example starts it: its scene, GameControl, commands typed by a player.
    public class Game
    {
        public readonly StringWriter output = new StringWriter();
        /// <summary>
        /// Each Game gets its own random data folder under the temp path, so tests never share what
        /// a Player writes there.
        /// </summary>
        public readonly string data = Path.Combine(Path.GetTempPath(), "tcar-tests", Path.GetRandomFileName());
        public readonly Player player;

        public Game()
        {
            player = new Player(output, data);
        }

        // runs the commands; returns what they printed; fails once a script has thrown (the engine logs it and goes on)
        public string run(params string[] commands)
        {
            // Only text printed after this mark is returned.
            int from = output.GetStringBuilder().Length;
            foreach (string c in commands) player.command(c);
            // The whole output is scanned, so once any script has thrown, every later run on this
            // Game fails too.
            Match thrown = Regex.Match(output.ToString(), @"^Error: [\w.`]+Exception\b.*", RegexOptions.Multiline);
            if (thrown.Success) Assert.Fail("a script threw: " + thrown.Value);
            return output.ToString().Substring(from);
        }

        // start page -> choose -> New game -> confirm: the player drives
        public static Game started()
        {
            Game g = new Game();
            g.run("wait 40", "tap Menu/pStart/Buttons/start", "tap Menu/pChoose/Buttons2/game0", "tap Menu/pConfirm/Buttons/confirm0", "wait 40");
            return g;
        }
    }
}
