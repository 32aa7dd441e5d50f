using System;

// The start: builds and loads the scene, then reads one command a line from standard input and
// prints the status line after each. The end of input ends the program.
GameHost host = GameHost.Start();
Console.WriteLine(host.Status());
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine(host.Execute(line));
}
