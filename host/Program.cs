// The start: reads the player's typed commands on standard input and hands them to the host.
using System;
using System.Linq;

namespace Host
{
    public static class Program
    {
        // Frames run after each command, so what it started has time to happen (one second at 30 frames).
        const int framesAfterCommand = 30;

        public static void Main(string[] args)
        {
            GameHost host = new GameHost();
            // Frames keep to the real clock, 30 to a second, as the Unity player's do: the game's time is the real time since the start.
            UnityEngine.Player.realClock = System.Diagnostics.Stopwatch.StartNew();
            host.Start();
            host.Frames(framesAfterCommand);
            Console.WriteLine("commands: click <Button> [n], toggle <Toggle>, tap [object] [n], drag <object> <dx> <dy> [n], swipe <part> <dx>, type <InputField> <text>, frames <N>, pause, resume, show, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                int n = 0;
                if (words.Length > 2) int.TryParse(words[2], out n);
                // The time that passed while the host waited for the command runs first.
                UnityEngine.Player.CatchUp();
                try
                {
                    switch (words[0])
                    {
                        case "click":
                            if (words.Length < 2) break;
                            Console.WriteLine(host.Click(words[1], n));
                            host.Frames(framesAfterCommand);
                            break;
                        case "toggle":
                            if (words.Length < 2) break;
                            Console.WriteLine(host.Toggle(words[1]));
                            host.Frames(framesAfterCommand);
                            break;
                        case "tap":
                            Console.WriteLine(words.Length < 2 ? host.TapScreen() : host.Tap(words[1], n));
                            host.Frames(framesAfterCommand);
                            break;
                        case "type":
                            if (words.Length < 2) break;
                            // The text after the field's name and one space, as typed (spaces too).
                            string typed = line.TrimStart().Substring(4).TrimStart().Substring(words[1].Length);
                            Console.WriteLine(host.Type(words[1], typed.Length > 0 ? typed.Substring(1) : typed));
                            host.Frames(framesAfterCommand);
                            break;
                        case "drag":
                            float dx, dy;
                            if (words.Length < 4 || !float.TryParse(words[2], out dx) || !float.TryParse(words[3], out dy)) break;
                            n = 0;
                            if (words.Length > 4) int.TryParse(words[4], out n);
                            Console.WriteLine(host.Drag(words[1], dx, dy, n));
                            host.Frames(framesAfterCommand);
                            break;
                        case "swipe":
                            if (words.Length < 3) break;
                            Console.WriteLine(host.Swipe(words[1], n));
                            host.Frames(framesAfterCommand);
                            break;
                        case "frames":
                            host.Frames(words.Length > 1 && int.TryParse(words[1], out n) ? n : framesAfterCommand);
                            break;
                        case "pause":
                        case "resume":
                            // The app goes to the background, or comes back.
                            UnityEngine.Player.ApplicationPause(words[0] == "pause");
                            host.Frames(framesAfterCommand);
                            break;
                        case "show":
                            Console.WriteLine(host.Show());
                            break;
                        case "quit":
                            return;
                        default:
                            Console.WriteLine("unknown command: " + words[0]);
                            break;
                    }
                }
                catch (Exception e)
                {
                    // A fault in the game's code during the command is logged with its stack, as the player logs it, and the host goes on.
                    while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                    UnityEngine.Debug.LogException(e);
                }
            }
        }
    }
}
