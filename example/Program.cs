// Starts the game at the main menu (scene 1), then passes standard input on to the host a line at
// a time, until it ends or the game quits.
Host.Start();
for (string line; !UnityEngine.Engine.HasQuit && (line = Console.ReadLine()) != null;) Host.Run(line);
