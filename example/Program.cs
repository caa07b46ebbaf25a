/*
 * Console front end: settles the scene, prints its screen, then runs each typed command and
 * reprints until quit or end of input.
 */
using System;

using GameHost;

var scene = new Scene();
scene.Settle();
Console.Write(scene.Screen());

for (var line = Console.ReadLine(); line != null && line.Trim() != "quit"; line = Console.ReadLine()) {
	Console.WriteLine("> " + line.Trim());
	if (scene.Run(line)) {
		Console.Write(scene.Screen());
	}
	else {
		Console.WriteLine("Commands: play N (card N of the hand), end, hover, leave, quit");
	}
}
