// Plays the loader and the game. Arguments: shield generators, rose bucklers, red whips, scythes.
using System;
using System.Reflection;

// Builds a hooked copy of the game, fills a character from the four count arguments, and prints
// shield and armor before and after sprinting and a crit.
new MineLio.GalleDor().Awake();
// Load writes the copy that hook additions built, so any hooks must be added before this call.
Assembly game = IL.Hooks.Load();
dynamic body = Activator.CreateInstance(game.GetType("RoR2.CharacterBody"));
body.maxHealth = 100f;
body.health = 50f;
body.shieldGenerators = int.Parse(args[0]);
body.roseBucklers = int.Parse(args[1]);
body.redWhips = int.Parse(args[2]);
body.scythes = int.Parse(args[3]);
body.RecalculateStats();
Console.WriteLine($"shield {body.shield}, armor {body.armor}");
body.isSprinting = true;
// Armor is computed only inside RecalculateStats, so sprinting takes effect only after this second
// call.
body.RecalculateStats();
((dynamic)Activator.CreateInstance(game.GetType("RoR2.GlobalEventManager"))).OnCrit(body);
Console.WriteLine($"sprinting armor {body.armor}, health {body.health} after a crit");
