using System.IO;
using TCar.Play;

namespace TCar.Tests
{
    // The game as the host example starts it: its scene, GameControl, commands typed by a player.
    public class Game
    {
        public readonly StringWriter output = new StringWriter();
        public readonly string data = Path.Combine(Path.GetTempPath(), "tcar-tests", Path.GetRandomFileName());
        public readonly Player player;

        public Game()
        {
            player = new Player(output, data);
        }

        // runs the commands; returns what they printed
        public string run(params string[] commands)
        {
            int from = output.GetStringBuilder().Length;
            foreach (string c in commands) player.command(c);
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
