// The start: reads the player's typed commands on standard input and hands them to the host.
using System;

namespace Host
{
    public static class Program
    {
        // Simulated frames run after each command, so what it started has time to happen (one second at 30 frames).
        const int framesAfterCommand = 30;

        public static void Main(string[] args)
        {
            GameHost host = new GameHost();
            host.Start();
            host.Frames(framesAfterCommand);
            Console.WriteLine("commands: click <Button> [n], tap <object> [n], drag <part> <dx>, frames <N>, show, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                int n = 0;
                if (words.Length > 2) int.TryParse(words[2], out n);
                switch (words[0])
                {
                    case "click":
                        if (words.Length < 2) break;
                        Console.WriteLine(host.Click(words[1], n));
                        host.Frames(framesAfterCommand);
                        break;
                    case "tap":
                        if (words.Length < 2) break;
                        Console.WriteLine(host.Tap(words[1], n));
                        host.Frames(framesAfterCommand);
                        break;
                    case "drag":
                        if (words.Length < 3) break;
                        Console.WriteLine(host.Drag(words[1], n));
                        host.Frames(framesAfterCommand);
                        break;
                    case "frames":
                        host.Frames(words.Length > 1 && int.TryParse(words[1], out n) ? n : framesAfterCommand);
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
        }
    }
}
