/*
 * Runs the group plug-in inside the example host and checks, through the Edit menu, the toolbar,
 * the view's rows and the entity tags, what each of its five actions does. All tests share one
 * host window, so the constructor resets the file and the pick before each test. Picks go through
 * ListBox.SetSelected and keys through the view's protected OnKeyDown. Where an action blocks in a
 * message box or a pick, During runs the test's steps on timer ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CamBam;
using CamBam.CAD;
using CamBam.Geom;
using CamBam.UI;
using Xunit;

// Drives the plug-in in the example host: rows 0-2 are Layer1's entities, rows 3-5 Layer2's.
public class GroupPluginTests
{
	/// <summary>
	/// Built once for the whole class, so anything one test changes stays for the next unless the
	/// constructor undoes it.
	/// </summary>
	static readonly CamBamUI ui = Start();
	/// <summary>
	/// The order in which both the Edit menu and the toolbar must list the plug-in's actions.
	/// </summary>
	static readonly string[] actions = { "Group", "UnGroup", "Remove From Group", "Add To Group", "Copy Group" };

	static CamBamUI Start()
	{
		CamBamUI host = Program.Start();
		ThisApplication.TopWindow.Show();
		return host;
	}

	static CADView View
	{
		get { return (CADView)ui.ActiveView; }
	}

	// Each test starts from the example's six untagged entities and no pick.
	public GroupPluginTests()
	{
		// Drops entities added by earlier tests and keeps each layer's first three. After the copy
		// test Layer1 holds 7, so RemoveRange(3, 4); with 3 it removes none.
		foreach (Layer layer in ui.ActiveView.CADFile.Layers) layer.Entities.RemoveRange(3, layer.Entities.Count - 3);
		foreach (Entity entity in All())
		{
			entity.Tag = null;
			// Update raises Entity.Updated, so the view rebuilds its rows with the cleared tags.
			entity.Update();
		}
		// If rows were selected, OnSelectedIndexChanged sees picked entities that are no longer
		// picked and clears the Selection too.
		View.ClearSelected();
	}

	static List<Entity> All()
	{
		// Layer by layer, the same order the view lists its rows in, so an index here is a row
		// number.
		return ui.ActiveView.CADFile.Layers.SelectMany(layer => layer.Entities).ToList();
	}

	static string[] Tags()
	{
		return All().Select(entity => entity.Tag).ToArray();
	}

	static void Tag(string tag, params int[] rows)
	{
		// Sets tags without Update, so the view's row texts are not rebuilt.
		foreach (int row in rows) All()[row].Tag = tag;
	}

	// A click on the first row, then Ctrl+click on the others.
	static void Pick(params int[] rows)
	{
		View.ClearSelected();
		// Each SetSelected raises OnSelectedIndexChanged, which adds the row's entity to the
		// Selection; the plug-in may add more.
		foreach (int row in rows) View.SetSelected(row, true);
	}

	static int[] Picked()
	{
		// Sorted row numbers, so the order of picking does not matter.
		return View.SelectedEntities.Select(entity => All().IndexOf((Entity)entity)).OrderBy(row => row).ToArray();
	}

	static void Press(Keys key)
	{
		// Virtual dispatch reaches CADView's override, which ends an open edit mode on Enter or
		// Esc.
		typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(View, new object[] { new KeyEventArgs(key) });
	}

	static ToolStripItem Menu(string text)
	{
		// Last takes the most recently added item with that text.
		return ui.Menus.mnuEdit.DropDownItems.Cast<ToolStripItem>().Last(item => item.Text == text);
	}

	static ToolStrip Toolbar()
	{
		ToolStripContainer container = ThisApplication.TopWindow.Controls.OfType<ToolStripContainer>().First();
		return container.TopToolStripPanel.Controls.OfType<ViewToolStrip>().First();
	}

	static ToolStripItem Button(string tip)
	{
		// Single fails if two buttons share a tip.
		return Toolbar().Items.Cast<ToolStripItem>().Single(item => item.ToolTipText == tip);
	}

	// Runs action; each tick of the message loop inside it calls inside until that returns true.
	static void During(Func<bool> inside, Action action)
	{
		// A Forms timer ticks only while a message loop runs, here the loop of a message box or
		// pick that action waits in.
		Timer timer = new Timer { Interval = 50 };
		timer.Tick += (s, e) => { if (inside()) timer.Stop(); };
		timer.Start();
		action();
		// Stops the timer in case inside never returned true, so no tick reaches a later test.
		timer.Stop();
	}

	// The text of the message box that action shows, which is closed; null when none shows.
	static string Message(Action action)
	{
		string text = null;
		During(() =>
		{
			// Any open form other than the main window is taken as the message box.
			Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form != ThisApplication.TopWindow);
			if (box == null) return false;
			text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
			box.Close();
			return true;
		}, action);
		return text;
	}

	[Fact]
	public void LoadAddsTheMenuItemsAndToolbarButtons()
	{
		List<ToolStripItem> items = ui.Menus.mnuEdit.DropDownItems.Cast<ToolStripItem>().ToList();
		// A separator sixth from the end, then the five actions.
		Assert.IsType<ToolStripSeparator>(items[items.Count - 6]);
		Assert.Equal(actions, items.Skip(items.Count - 5).Select(item => item.Text));
		List<ToolStripItem> buttons = Toolbar().Items.Cast<ToolStripItem>().ToList();
		Assert.Equal(actions, buttons.Select(button => button.ToolTipText));
		Assert.All(buttons, button => Assert.NotNull(button.Image));
	}

	[Fact]
	public void GroupTagsThePickWithTheFirstFreeGroupName()
	{
		Pick(0, 3);
		Menu("Group").PerformClick();
		Pick(1, 4);
		Button("Group").PerformClick();
		// Rows 0 and 3 get Group1; Group1 is taken, so rows 1 and 4 get Group2.
		Assert.Equal(new[] { "Group1", "Group2", null, "Group1", "Group2", null }, Tags());
	}

	[Fact]
	public void GroupOfOneEntityShowsAMessageAndChangesNothing()
	{
		Pick(2);
		Assert.Equal("Select at least 2 Entity", Message(() => Menu("Group").PerformClick()));
		Assert.All(Tags(), Assert.Null);
	}

	[Fact]
	public void PickingOneMemberPicksTheGroupOnEveryLayer()
	{
		Tag("A", 1, 5);
		Pick(1);
		Assert.Equal(new[] { 1, 5 }, Picked());
	}

	[Fact]
	public void UnGroupClearsTheTagsOfThePick()
	{
		Tag("A", 0, 1, 4);
		Pick(0);
		Menu("UnGroup").PerformClick();
		Assert.All(Tags(), Assert.Null);
		Pick();
		Assert.Equal("Select at least 1 Entity", Message(() => Button("UnGroup").PerformClick()));
	}

	[Fact]
	public void RemoveFromGroupClearsOnlyThePickedMembers()
	{
		Tag("A", 0, 1, 4);
		Button("Remove From Group").PerformClick();
		Assert.Equal("Select objects to remove, then press Enter or Esc to cancel", View.PromptLabel.Text);
		Pick(1);
		Assert.Equal(new[] { 1 }, Picked());
		Press(Keys.Enter);
		Assert.Equal(new[] { "A", null, null, null, "A", null }, Tags());
	}

	[Fact]
	public void EscInRemoveFromGroupChangesNothingAndTurnsTheGroupPickBackOn()
	{
		Tag("A", 0, 1, 4);
		Menu("Remove From Group").PerformClick();
		Pick(1);
		Press(Keys.Escape);
		Assert.Equal(new[] { "A", "A", null, null, "A", null }, Tags());
		Pick(1);
		Assert.Equal(new[] { 0, 1, 4 }, Picked());
	}

	[Fact]
	public void AddToGroupGivesTheFirstPickTheTagOfTheGroupPicked()
	{
		Tag("A", 3, 4);
		// The first pick happens on a tick while Add To Group's click is still running; Enter ends
		// it and the group pick starts.
		During(() =>
		{
			Pick(0, 1);
			Press(Keys.Enter);
			return true;
		}, () => Button("Add To Group").PerformClick());
		Assert.Equal("Select Group, then press Enter or Esc to cancel", View.PromptLabel.Text);
		Pick(4);
		Assert.Equal(new[] { 3, 4 }, Picked());
		Press(Keys.Enter);
		Assert.Equal(new[] { "A", "A", null, "A", "A", null }, Tags());
		// Esc in the first pick ends the add: no group pick follows, and the earlier add's
		// entities keep their tag.
		Tag("B", 2, 5);
		During(() =>
		{
			Press(Keys.Escape);
			return true;
		}, () => Menu("Add To Group").PerformClick());
		// Esc leaves no edit mode, so the prompt is empty.
		Assert.Equal("", View.PromptLabel.Text);
		Pick(5);
		Press(Keys.Enter);
		Assert.Equal(new[] { "A", "A", "B", "A", "A", "B" }, Tags());
	}

	[Fact]
	public void AddToAPickWithNoTagShowsAMessageAndChangesNothing()
	{
		During(() =>
		{
			Pick(0);
			Press(Keys.Enter);
			return true;
		}, () => Menu("Add To Group").PerformClick());
		Pick(2);
		Assert.Equal("That was not a Group", Message(() => Press(Keys.Enter)));
		Assert.All(Tags(), Assert.Null);
	}

	[Fact]
	public void CopyGroupAddsClonesWithTheFirstFreeCopyName()
	{
		Tag("A", 0, 4);
		Pick(0);
		Menu("Copy Group").PerformClick();
		Pick(0);
		Button("Copy Group").PerformClick();
		// The first copy adds clones of rows 0 and 4 as "A- Copy1" to Layer1; row 0 again picks
		// group A, so the second copy adds "A- Copy2"; ten entities in all.
		Assert.Equal(new[] { "A", null, null, "A- Copy1", "A- Copy1", "A- Copy2", "A- Copy2", null, "A", null }, Tags());
	}

	[Fact]
	public void CopyOfNoPickOrOfNoGroupShowsAMessageAndAddsNothing()
	{
		Assert.Equal("Select at least 1 Entity", Message(() => Menu("Copy Group").PerformClick()));
		Pick(2);
		Assert.Equal("That was not a Group", Message(() => Menu("Copy Group").PerformClick()));
		Assert.Equal(6, All().Count);
	}
}
