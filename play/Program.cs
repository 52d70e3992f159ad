// The console start: builds the first scene (or a level in edit mode) and runs typed commands, one a line, from script files and then stdin.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Play
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Application.persistentDataPath;
			int edit = 0;
			var scripts = new List<string>();
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--edit") edit = int.Parse(args[++i]);
				else if (args[i] == "--verbose") Debug.verbose = true;
				else if (File.Exists(args[i])) scripts.Add(args[i]);
				else data = args[i];
			}
			Scene.Build(data, edit);
			Host.Frame();
			foreach (string f in scripts)
				foreach (string l in File.ReadAllLines(f))
				{
					Console.WriteLine("> " + l);
					if (Do(l)) return 0;
				}
			string line;
			while ((line = Console.ReadLine()) != null) if (Do(line)) return 0;
			return 0;
		}

		static bool Do(string line)
		{
			string o = Commands.Run(line);
			if (o.Length > 0) Console.WriteLine(o);
			return Commands.quit;
		}
	}
}
