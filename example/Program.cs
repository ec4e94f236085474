using System;
using System.Windows.Forms;
using CamBam;
using CamBam.CAD;
using CamBam.Geom;
using CamBam.UI;

// An example host: a file of entities on two layers, the host's window, and the plug-in loaded.
public static class Program
{
	public static CamBamUI Start()
	{
		CADFile file = new CADFile();
		foreach (string name in new[] { "Layer1", "Layer2" })
		{
			Layer layer = new Layer(name);
			for (int i = 0; i < 3; i++) layer.Entities.Add(new Entity());
			file.Layers.Add(layer);
		}
		CamBamUI ui = new CamBamUI(file);
		GroupPlugin.InitPlugin(ui);
		return ui;
	}

	[STAThread]
	static void Main()
	{
		Start();
		Application.Run(ThisApplication.TopWindow);
	}
}
