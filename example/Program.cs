/*
 * Builds a demo window with two grids. The upper grid shows a small tree of Task rows through
 * several column kinds, including an outline column whose buttons expand or collapse the tree. The
 * lower grid lists the property descriptors of the first Task and edits that object's values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Grids;

namespace Example
{
	public enum Priority { Low, Normal, High }

	/// <summary>
	/// Values are powers of two so they combine: Private | Billable is 6.
	/// </summary>
	[Flags]
	public enum Tags { None = 0, Urgent = 1, Private = 2, Billable = 4 }

	/// <summary>A row of the example's tree</summary>
	public class Task
	{
		public string Name { get; set; }
		public int Hours { get; set; }
		public DateTime Due { get; set; }
		public string Password { get; set; }
		public Color Colour { get; set; }
		public Priority Priority { get; set; }
		public Tags Tags { get; set; }

		public Task(string name, int hours, Color colour, Priority priority, Tags tags)
		{
			Name = name;
			Hours = hours;
			// Due is derived from Hours: Build with 5 hours falls due five days from today.
			Due = DateTime.Today.AddDays(hours);
			Password = name.ToLower();
			Colour = colour;
			Priority = priority;
			Tags = tags;
		}
	}

	/// <summary>
	/// A FlyGrid over a small tree of tasks, and a PropertyEditColumn grid over one task's properties
	/// </summary>
	public class MainForm : Form
	{
		private FlyGrid tasks = new FlyGrid();

		public MainForm()
		{
			Text = "FlyGrid example";
			ClientSize = new Size(900, 520);

			OutlineColumn outline = new OutlineColumn();
			// Two outline levels suit this tree, which is top-level tasks with one layer of
			// children; OutlineClicked maps the pressed level to expand or collapse.
			outline.NumberOfLevels = 2;
			outline.ClickColumnButton += new EventHandler(OutlineClicked);
			NumberColumn hours = new NumberColumn("Hours", "Hours");
			hours.Summaries = SummaryKind.Sum;
			DateTimeColumn due = new DateTimeColumn("Due", "Due");
			due.FormatString = "yyyy-MM-dd";
			due.EditorStyle = EditorStyle.AllowCustomDropDown;
			tasks.Columns.Add(outline);
			tasks.Columns.Add(new NestedHierachyColumn());
			tasks.Columns.Add(new Column("Name", "Name"));
			tasks.Columns.Add(hours);
			tasks.Columns.Add(due);
			tasks.Columns.Add(new PasswordColumn("Password", "Password"));
			tasks.Columns.Add(new StronglyTypedColumn("Colour", "Colour", typeof(Color)));
			tasks.Columns.Add(new DynamicallyAutoDetectDataTypeColumn("Priority", "Priority"));
			tasks.Columns.Add(new DynamicallyAutoDetectDataTypeColumn("Tags", "Tags"));

			NodeBase build = new NodeBase(new Task("Build", 5, Color.SteelBlue, Priority.High, Tags.Urgent));
			build.Nodes.Add(new NodeBase(new Task("Compile", 2, Color.Orange, Priority.Normal, Tags.Billable)));
			build.Nodes.Add(new NodeBase(new Task("Link", 1, Color.Olive, Priority.Low, Tags.None)));
			NodeBase test = new NodeBase(new Task("Test", 3, Color.Crimson, Priority.Normal, Tags.Private | Tags.Billable));
			test.Nodes.Add(new NodeBase(new Task("Run", 4, Color.Teal, Priority.High, Tags.None)));
			tasks.Nodes.Add(build);
			tasks.Nodes.Add(test);
			tasks.Nodes.Add(new NodeBase(new Task("Ship", 1, Color.Gold, Priority.Low, Tags.Urgent)));
			tasks.Selected = build;

			FlyGrid properties = new FlyGrid();
			Column name = new Column("Property", "Name");
			name.EditorStyle = EditorStyle.None;
			PropertyEditColumn value = new PropertyEditColumn("Value");
			value.Width = 200;
			// The value column edits the Build Task object itself, so changes made below land on
			// the same object shown by the upper grid's first row.
			value.EditObject = build.Value;
			properties.Columns.Add(name);
			properties.Columns.Add(value);
			// Each row's value is one PropertyDescriptor of Task, read by the Property column
			// through its Name field; that column is set to EditorStyle.None.
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(build.Value))
				properties.Nodes.Add(new NodeBase(property));

			properties.Dock = DockStyle.Bottom;
			properties.Height = 180;
			tasks.Dock = DockStyle.Fill;
			// The fill grid is added first, so the bottom-docked grid takes its 180-pixel strip
			// and the fill grid gets the rest.
			Controls.Add(tasks);
			Controls.Add(properties);
		}

		/// <summary>Expands the tree to the clicked level</summary>
		private void OutlineClicked(object sender, EventArgs e)
		{
			// Only top-level nodes are set: a pressed level above 1 expands them, and 1 or less
			// collapses them and hides their children.
			int level = ((OutlineColumn)sender).ButtonPressed;
			foreach (NodeBase node in tasks.Nodes)
				node.Expanded = level > 1;
		}

		[STAThread]
		public static void Main()
		{
			// Visual styles must be enabled before any control is created; STAThread gives Windows
			// Forms the single-threaded apartment it needs.
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}
	}
}
