// Stand-in for the host CAD program: a plain main window, a view that lists the file's entities,
// and only the members of the host's API that the plug-in calls. No geometry or drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CamBam.CAD;
using CamBam.Geom;
using CamBam.UI;

namespace CamBam
{
	public static class ThisApplication
	{
		public static Form TopWindow;
	}
}

namespace CamBam.Util
{
	public static class TextTranslation
	{
		// No translations ship, so every text stays as it is.
		public static string Translate(string text)
		{
			return text;
		}
	}
}

namespace CamBam.Geom
{
	public class Entity
	{
		// Raised by Update, so that views follow the change.
		public static event EventHandler Updated;

		public string Tag { get; set; }

		public void Update()
		{
			if (Updated != null) Updated(this, EventArgs.Empty);
		}

		public Entity Clone()
		{
			return (Entity)MemberwiseClone();
		}
	}
}

namespace CamBam.CAD
{
	public class Layer
	{
		public string Name;
		public List<Entity> Entities = new List<Entity>();

		public Layer(string name)
		{
			Name = name;
		}
	}

	public class CADFile
	{
		public List<Layer> Layers = new List<Layer>();
		public bool SuspendEvents;
		public bool Modified;

		// New entities go to the first layer.
		public void Add(Entity entity)
		{
			Layers[0].Entities.Add(entity);
			entity.Update();
		}
	}

	public class Selection
	{
		List<Entity> items = new List<Entity>();
		public event EventHandler SelectionChanged;

		public void Add(Entity entity)
		{
			if (items.Contains(entity)) return;
			items.Add(entity);
			OnChanged();
		}

		internal void Clear()
		{
			items.Clear();
			OnChanged();
		}

		internal bool Contains(Entity entity)
		{
			return items.Contains(entity);
		}

		internal object[] ToArray()
		{
			return items.ToArray();
		}

		void OnChanged()
		{
			if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A pick in the view that ends with Enter (OnReturnOK) or Esc (OnReturnCancel).
	/// </summary>
	public class EntitySelectEditMode
	{
		public object DefaultValue;
		public string Prompt;
		public event EventHandler OnReturnOK;
		public event EventHandler OnReturnCancel;

		public EntitySelectEditMode(ICADView view)
		{
		}

		internal void Return(bool ok)
		{
			EventHandler handler = ok ? OnReturnOK : OnReturnCancel;
			if (handler != null) handler(this, EventArgs.Empty);
		}
	}
}

namespace CamBam.UI
{
	public interface ICADView
	{
		CADFile CADFile { get; }
		Selection Selection { get; }
		object[] SelectedEntities { get; }
		void SetEditMode(EntitySelectEditMode mode);
		void RepaintEditMode();
	}

	public class ViewToolStrip : ToolStrip
	{
	}

	public class MainMenus
	{
		public ToolStripMenuItem mnuEdit = new ToolStripMenuItem("Edit");
	}

	/// <summary>
	/// Lists every entity of every layer with its layer, number and tag; the picked ones are
	/// selected rows. Click picks, Ctrl+click adds to the pick, Enter and Esc end an edit mode.
	/// </summary>
	public class CADView : ListBox, ICADView
	{
		public Label PromptLabel = new Label { Dock = DockStyle.Bottom };
		List<Entity> rows = new List<Entity>();
		EntitySelectEditMode mode;
		bool syncing;

		public CADFile CADFile { get; private set; }
		public Selection Selection { get; private set; }

		public object[] SelectedEntities
		{
			get { return Selection.ToArray(); }
		}

		public CADView(CADFile file)
		{
			CADFile = file;
			Selection = new Selection();
			Dock = DockStyle.Fill;
			SelectionMode = SelectionMode.MultiExtended;
			Selection.SelectionChanged += (s, e) => Reload();
			Entity.Updated += (s, e) => Reload();
			Reload();
		}

		void Reload()
		{
			syncing = true;
			BeginUpdate();
			Items.Clear();
			rows.Clear();
			foreach (Layer layer in CADFile.Layers)
			{
				foreach (Entity entity in layer.Entities)
				{
					rows.Add(entity);
					Items.Add(layer.Name + "  #" + rows.Count + "  " + entity.Tag);
					if (Selection.Contains(entity)) SetSelected(rows.Count - 1, true);
				}
			}
			EndUpdate();
			syncing = false;
		}

		// Each newly picked row goes through Selection.Add; a pick that drops rows starts anew.
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (syncing) return;
			List<Entity> picked = SelectedIndices.Cast<int>().Select(i => rows[i]).ToList();
			if (SelectedEntities.Any(entity => !picked.Contains(entity))) Selection.Clear();
			foreach (Entity entity in picked) Selection.Add(entity);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			EntitySelectEditMode ended = mode;
			if (ended == null || (e.KeyCode != Keys.Enter && e.KeyCode != Keys.Escape)) return;
			SetEditMode(null);
			RepaintEditMode();
			ended.Return(e.KeyCode == Keys.Enter);
		}

		public void SetEditMode(EntitySelectEditMode mode)
		{
			this.mode = mode;
			// The mode starts from a menu or toolbar click that may still hold the mouse, so the
			// view takes it and lets it go: the first pick then reaches the view.
			Capture = true;
			Capture = false;
		}

		public void RepaintEditMode()
		{
			PromptLabel.Text = mode == null ? "" : mode.Prompt;
		}
	}

	/// <summary>
	/// The host's main window for one file: the Edit menu, a ToolStripContainer whose top panel
	/// holds a ViewToolStrip, and the view with ObjectProperties beside it.
	/// </summary>
	public class CamBamUI
	{
		public static CamBamUI MainUI;
		public MainMenus Menus = new MainMenus();
		public PropertyGrid ObjectProperties = new PropertyGrid { Dock = DockStyle.Right };
		public ICADView ActiveView;

		public CamBamUI(CADFile file)
		{
			CADView view = new CADView(file);
			ActiveView = view;
			view.Selection.SelectionChanged += (s, e) => ObjectProperties.SelectedObjects = view.SelectedEntities;
			ToolStripContainer container = new ToolStripContainer { Dock = DockStyle.Fill };
			container.TopToolStripPanel.Controls.Add(new ViewToolStrip { Stretch = true });
			container.ContentPanel.Controls.Add(view);
			container.ContentPanel.Controls.Add(ObjectProperties);
			container.ContentPanel.Controls.Add(view.PromptLabel);
			MenuStrip menu = new MenuStrip();
			menu.Items.Add(Menus.mnuEdit);
			Form window = new Form { Text = "Host", Width = 800, Height = 500, MainMenuStrip = menu };
			window.Controls.Add(container);
			window.Controls.Add(menu);
			MainUI = this;
			ThisApplication.TopWindow = window;
		}
	}
}
