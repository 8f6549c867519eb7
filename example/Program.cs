// The start. Arguments: the update server's base address and the data folder (Application.dataPath), which lies
// inside the install folder whose name the update check strips, so that a newer archive is saved beside it.
using System;
using System.IO;

string updateServer = args.Length > 0 ? args[0] : "http://127.0.0.1:8000/";
string dataPath = Path.GetFullPath(args.Length > 1 ? args[1] : "run/SchoolApp-Data/Data");
Directory.CreateDirectory(dataPath);

var scene = new Scene(updateServer, dataPath);
scene.Load();
for (string line; (line = Console.ReadLine()) != null;)
    scene.Handle(line);
