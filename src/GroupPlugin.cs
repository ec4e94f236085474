/*
 * Groups CamBam drawing entities by writing one shared string into each entity's Tag, so entities
 * with equal tags form one group. InitPlugin adds Edit-menu items, and toolbar buttons once the
 * main window loads; both route to Group, UnGroup, RemoveFromGroup, AddToGroup and CopyGroup. A
 * selection handler widens any selection to every entity, on every layer, that shares a selected
 * entity's tag, so picking one member picks its whole group. Remove and add run through
 * EntitySelectEditMode picks, and the static flags _disablegroups and wait coordinate those picks
 * with the selection handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CamBam;
using CamBam.CAD;
using CamBam.UI;
using CamBam.Util;
using CamBam.Geom;
using System.Windows.Forms;

public class GroupPlugin
{
	/// <summary>
	/// view is set once at type initialization and never reassigned, while myfile is re-read from
	/// the active view at the start of most methods.
	/// </summary>
	static ICADView view = CamBamUI.MainUI.ActiveView;
	static CADFile myfile = CamBamUI.MainUI.ActiveView.CADFile;
	/// <summary>
	/// If adding group members raises SelectionChanged again, this flag makes the nested call
	/// return at once.
	/// </summary>
	static bool _called = false;
	/// <summary>
	/// Set while an edit-mode pick runs, so clicks select single entities instead of whole groups;
	/// the return handlers clear it.
	/// </summary>
	static bool _disablegroups = false;
	/// <summary>
	/// Holds AddToGroup in its message loop until EntityAdd_OnReturnOK or OnReturnCancel clears it.
	/// </summary>
	static bool wait = false;
	/// <summary>
	/// Keeps the entities from AddToGroup's first pick until GroupSelect_OnReturnOK tags them.
	/// </summary>
	static List<Entity> list = new List<Entity>();
	static string txt;

	public static void InitPlugin(CamBamUI ui)
	{
		// The toolbar's controls exist only once the top window has loaded, so the buttons are
		// added in its Load handler.
		ThisApplication.TopWindow.Load += TopWindow_Load;
		
		ToolStripSeparator separator = new ToolStripSeparator();
		ui.Menus.mnuEdit.DropDownItems.Add(separator);
		ToolStripMenuItem groupItem = new ToolStripMenuItem();
		groupItem.Text = "Group";
		groupItem.Click += GroupItem_Click;
		ui.Menus.mnuEdit.DropDownItems.Add(groupItem);
		ToolStripMenuItem unGroupItem = new ToolStripMenuItem();
		unGroupItem.Text = "UnGroup";
		unGroupItem.Click += UnGroupItem_Click;
		ui.Menus.mnuEdit.DropDownItems.Add(unGroupItem);
		ToolStripMenuItem removeItem = new ToolStripMenuItem();
		removeItem.Text = "Remove From Group";
		removeItem.Click += RemoveItem_Click;
		ui.Menus.mnuEdit.DropDownItems.Add(removeItem);
		ToolStripMenuItem addItem = new ToolStripMenuItem();
		addItem.Text = "Add To Group";
		addItem.Click += AddItem_Click;
		ui.Menus.mnuEdit.DropDownItems.Add(addItem);
		ToolStripMenuItem copyItem = new ToolStripMenuItem();
		copyItem.Text = "Copy Group";
		copyItem.Click += CopyItem_Click;
		ui.Menus.mnuEdit.DropDownItems.Add(copyItem);
		
		view.Selection.SelectionChanged += SelectionChanged;
	}
	
	static void TopWindow_Load(object sender, EventArgs e)
	{
		Form myWindow = ThisApplication.TopWindow;
		
		foreach (Control ctrl in myWindow.Controls)
		{
			// Only the first ToolStripContainer is searched; the outer break leaves the loop
			// whether or not a ViewToolStrip was found.
			if (ctrl is ToolStripContainer)
			{
				ToolStripContainer mycontainer = (ToolStripContainer)ctrl;
				foreach (Control control in mycontainer.TopToolStripPanel.Controls)
				{
					if (control is ViewToolStrip)
					{
						ViewToolStrip myToolStrip = control as ViewToolStrip;
						ToolStripItem button = myToolStrip.Items.Add("");
						button.Click += Group_Click;
						button.ToolTipText = TextTranslation.Translate("Group");
						button.Image = MyNamespace.Resource1.group;

						button = myToolStrip.Items.Add("");
						button.Click += UnGroup_Click;
						button.ToolTipText = TextTranslation.Translate("UnGroup");
						button.Image = MyNamespace.Resource1.ungroup;
						
						button = myToolStrip.Items.Add("");
						button.Click += Remove_Click;
						button.ToolTipText = TextTranslation.Translate("Remove From Group");
						button.Image = MyNamespace.Resource1.remove;
						
						button = myToolStrip.Items.Add("");
						button.Click += Add_Click;
						button.ToolTipText = TextTranslation.Translate("Add To Group");
						button.Image = MyNamespace.Resource1.add;

						button = myToolStrip.Items.Add("");
						button.Click += Copy_Click;
						button.ToolTipText = TextTranslation.Translate("Copy Group");
						button.Image = MyNamespace.Resource1.copy;
						
						break;
					}
				}
				break;
			}
		}
	}
	
	static void GroupItem_Click(object sender, EventArgs e)
	{
		Group();
	}

	static void UnGroupItem_Click(object sender, EventArgs e)
	{
		UnGroup();
	}
	
	static void RemoveItem_Click(object sender, EventArgs e)
	{
		RemoveFromGroup();
	}
	
	static void AddItem_Click(object sender, EventArgs e)
	{
		AddToGroup();
	}
	
	static void CopyItem_Click(object sender, EventArgs e)
	{
		CopyGroup();
	}
	
	static void Group_Click(object sender, EventArgs e)
	{
		Group();
	}
	
	static void Remove_Click(object sender, EventArgs e)
	{
		RemoveFromGroup();
	}
	
	static void Add_Click(object sender, EventArgs e)
	{
		AddToGroup();
	}
	
	static void UnGroup_Click(object sender, EventArgs e)
	{
		UnGroup();
	}
	
	static void Copy_Click(object sender, EventArgs e)
	{
		CopyGroup();
	}
	
	static void EntityAdd_OnReturnOK (object sender, EventArgs e)
	{
		list.Clear();
		// Captures what is selected when Enter is pressed; clearing wait then lets AddToGroup
		// continue to its second pick.
		if (sender is EntitySelectEditMode)
		{
			foreach (Entity entity in view.SelectedEntities)
			{
				list.Add(entity);
			}
		}
		wait = false;
	}
	
	static void GroupSelect_OnReturnOK (object sender, EventArgs e)
	{
		string groupTag = null;
		if (sender is EntitySelectEditMode)
		{
			// The tag of the last selected entity becomes the tag of every entity kept in list.
			groupTag = GroupSelected();
			if (groupTag==null) return;
			foreach (Entity entity in list)
			{
				entity.Tag = groupTag;
				entity.Update();
				CamBamUI.MainUI.ObjectProperties.Refresh();
			}
		}
		_disablegroups = false;
	}
	
	static void OnReturnCancel (object sender, EventArgs e)
	{
		_disablegroups = false;
		wait = false;
	}

	static void EntityRemove_OnReturnOK (object sender, EventArgs e)
	{
		if (sender is EntitySelectEditMode)
		{
			// Clears the Tag of each picked entity, so only those leave their group and the other
			// members keep their tag.
			UnGroup();
		}
		_disablegroups = false;
	}

	static void SelectionChanged(object sender, EventArgs e)
	{
		if (_disablegroups)	return;
		if (_called) return;
		
		_called = true;
		// File events are suspended while the selection grows, then resumed; a pick changes no
		// entity, so the file keeps the modified state it had.
		myfile.SuspendEvents = true;
		myfile = CamBamUI.MainUI.ActiveView.CADFile;
		bool modified = myfile.Modified;
		// Example: selecting one entity tagged Group2 adds every entity tagged Group2 from all
		// layers; untagged entities add nothing.
		foreach (Entity entity in view.SelectedEntities)
		{
			txt = entity.Tag;
			if (txt != null)
			{
				foreach (Layer layer in myfile.Layers)
				{
					foreach (Entity member in layer.Entities)
					{
						if (member.Tag == txt) view.Selection.Add(member);
					}
				}
			}
		}
		myfile.SuspendEvents = false;
		myfile.Modified = modified;
		_called = false;
	}

	static void CopyGroup()
	{
		string groupTag = null;
		myfile = CamBamUI.MainUI.ActiveView.CADFile;
		if (view.SelectedEntities.Length == 0) 
			{
				ErrorMessage(1);
				return;
			}
		groupTag = GroupSelected();
		if (groupTag == null) return;
		Entity MyClone;
		// Name search, traced: with Group1- Copy1 and Group1- Copy2 taken, name goes Copy1, Copy1,
		// Copy2, then Copy3, which is free and is used.
		string prefix = groupTag + "- Copy";
		string name = groupTag + "- Copy1";
		int num = 1;
		while (HasGroup(name))
		{
			name = prefix + num;
			num++;
		}
		// Every selected entity is cloned and the clone gets the new tag, while the originals keep
		// their own tag.
		foreach (Entity entity in view.SelectedEntities)
		{
			MyClone = entity.Clone();
			MyClone.Tag = name;
			MyClone.Update();
			CamBamUI.MainUI.ObjectProperties.Refresh();
			myfile.Add(MyClone);
		}
		myfile.Modified = true;
	}

	static void Group()
	{
		myfile = CamBamUI.MainUI.ActiveView.CADFile;
		// A group needs at least two entities, so fewer than two shows the error and tags nothing.
		if (view.SelectedEntities.Length < 2) 
			{
				ErrorMessage(2);
				return;
			}
		var prefix = "Group";
		// With Group1 and Group2 in use, the loop tries Group1, Group1, Group2, then stops at
		// Group3.
		var new_name = "Group1";
		int num = 1;
		while (HasGroup(new_name))
		{
			new_name = prefix + num;
			num++;
		}
		foreach (Entity entity in view.SelectedEntities)
		{
			// Any existing tag is overwritten, so entities already in another group move into the
			// new one.
			entity.Tag = new_name;
			entity.Update();
			CamBamUI.MainUI.ObjectProperties.Refresh();
		}
		myfile.Modified = true;
	}

	static void UnGroup()
	{
		myfile = CamBamUI.MainUI.ActiveView.CADFile;
		if (view.SelectedEntities.Length == 0) 
			{
				ErrorMessage(1);
				return;
			}
		foreach (Entity entity in view.SelectedEntities)
		{
			entity.Tag = null;
			entity.Update();
			CamBamUI.MainUI.ObjectProperties.Refresh();
		}
		myfile.Modified = true;
	}
	
	static void RemoveFromGroup()
	{
		myfile = CamBamUI.MainUI.ActiveView.CADFile;
		// Turns off group widening so the pick can select single members out of a group.
		_disablegroups = true;
		var select = new EntitySelectEditMode(CamBamUI.MainUI.ActiveView);
		select.DefaultValue = null;
		select.Prompt = TextTranslation.Translate(
			"Select objects to remove, then press Enter or Esc to cancel");
		select.OnReturnOK += EntityRemove_OnReturnOK;
		select.OnReturnCancel += OnReturnCancel;
		view.SetEditMode(select);
		view.RepaintEditMode();
	}

	static void AddToGroup()
	{
		myfile = CamBamUI.MainUI.ActiveView.CADFile;
		_disablegroups = true;
		var select = new EntitySelectEditMode(CamBamUI.MainUI.ActiveView);
		select.DefaultValue = null;
		select.Prompt = TextTranslation.Translate(
			"Select objects to add, then press Enter or Esc to cancel");
		select.OnReturnOK += EntityAdd_OnReturnOK;
		select.OnReturnCancel += OnReturnCancel;
		view.SetEditMode(select);
		view.RepaintEditMode();
		wait = true;
		// Application.DoEvents keeps the UI and the edit mode running while this method blocks
		// until the first pick returns.
		while (wait)
		{
			Application.DoEvents();
		}
		// OnReturnCancel also clears _disablegroups: Esc in the first pick ends the add here.
		if (_disablegroups == false) return;
		// Re-enabling group widening lets one click in the second pick select a whole group.
		_disablegroups = false;
		var select2 = new EntitySelectEditMode(CamBamUI.MainUI.ActiveView);
		select2.DefaultValue = null;
		select2.Prompt = TextTranslation.Translate(
			"Select Group, then press Enter or Esc to cancel");
		select2.OnReturnOK += GroupSelect_OnReturnOK;
		select2.OnReturnCancel += OnReturnCancel;
		view.SetEditMode(select2);
		view.RepaintEditMode();
	}
	
	/// <summary>
	/// Scans every entity in every layer and returns on the first tag match, so the cost grows with
	/// the file's entity count.
	/// </summary>
	static bool HasGroup(string TagName)
	{
		myfile = CamBamUI.MainUI.ActiveView.CADFile;
		foreach (Layer layer in myfile.Layers)
		{
			foreach (Entity entity in layer.Entities)
			{
				if (entity.Tag == TagName) return true;
			}
		}
		return false;
	}
	
	static string GroupSelected()
	{
		// Only the last selected entity's tag survives the loop, so the result is null for an
		// empty selection or an untagged last entity.
		string name = null;
		myfile = CamBamUI.MainUI.ActiveView.CADFile;
		foreach (Entity entity in view.SelectedEntities)
		{
			name = entity.Tag;
		}
		if (name == null)
		{
			MessageBox.Show(TextTranslation.Translate(
				"That was not a Group"));
			return null;
		}
		else return name;
	}
	
	static void ErrorMessage(int number)
	{
		// The count is joined into the text before translation, for example Select at least 2
		// Entity.
		MessageBox.Show(TextTranslation.Translate(
		"Select at least " + number + " Entity"));
	}
}
