/*
 * The Landarex browser. Walls: a block, an optional insulation and the target U value, from which
 * the insulation thickness is computed; Insert wall and Load material close the form with OK.
 * Lintels: a BeamItemsView of the "-beams" group and the openings the command finds; Insert writes
 * the chosen sets back into the openings and closes the form. Report: the format and a path; Generate
 * asks the command for the report while the form stays open. The command reads the choices through
 * GetFormData and FormResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CyveVik;
using Landarex.Core;

namespace Landarex.AddIn
{
    /// <summary>
    /// The command keeps one instance of this form across runs, so every choice lives in fields and
    /// formData, and LoadDatabase resets what a previous run left behind before the form is shown
    /// again.
    /// </summary>
    public class LandarexForm : Form
    {
        /// <summary>The insulation thickness is rounded up to this step, in mm.</summary>
        const double ThicknessRounding = 10;

        /// <summary>
        /// The key-value exchange with the command. This form reads "material" and "holes", and
        /// writes "beams", "block", "insulation", "thickness", "report" and "repformat"; values are
        /// stored as object and only cast back on reading.
        /// </summary>
        Dictionary<string, object> formData = new Dictionary<string, object>();
        /// <summary>
        /// DisplayMember "Name" makes the DbNode items show their Name. DropDownList style allows
        /// only listed items, so SelectedItem is always one of the catalogue leaves, or null when
        /// the list is empty.
        /// </summary>
        ComboBox blockCB = new ComboBox { Name = "blockCB", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", Width = 250 };
        ComboBox insulationCB = new ComboBox { Name = "insulationCB", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", Width = 250 };
        NumericUpDown uNUD = new NumericUpDown { Name = "uNUD", DecimalPlaces = 2, Increment = 0.01M, Minimum = 0.05M, Maximum = 2M, Value = 0.2M };
        /// <summary>
        /// Holds Thickness() in whole mm. It is refreshed by the change handlers on the block,
        /// insulation and U controls.
        /// </summary>
        Label thicknessLabel = new Label { Name = "thicknessLabel", AutoSize = true };
        BeamItemsView beamItemsView = new BeamItemsView { Name = "beamItemsView", Dock = DockStyle.Fill };
        ComboBox formatCB = new ComboBox { Name = "formatCB", DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };
        TextBox pathTB = new TextBox { Name = "pathTB", Width = 400 };

        public LandarexForm()
        {
            var walls = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            walls.Controls.AddRange(new Control[] {
                new Label { Text = "Bloczek", AutoSize = true }, this.blockCB,
                new Label { Text = "Izolacja", AutoSize = true }, this.insulationCB,
                new Label { Text = "Docelowy współczynnik U [W/(m²·K)]", AutoSize = true }, this.uNUD,
                new Label { Text = "Grubość izolacji [mm]", AutoSize = true }, this.thicknessLabel,
                Button("insertWallButton", "Wstaw ścianę", this.insertWallButton_Click),
                Button("loadMaterialButton", "Wczytaj materiał", this.loadMaterialButton_Click) });

            var beams = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            beams.Controls.Add(Button("insertBeamsButton", "Wstaw nadproża", this.insertBeamsButton_Click));

            var report = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            // The list follows the order of the RaportType names. The browse dialog picks its
            // filter by this same index, so a format and its file filter match only while both
            // lists keep the same order.
            this.formatCB.Items.AddRange(Enum.GetNames(typeof(CyveVik.CyveVik.RaportType)));
            this.formatCB.SelectedIndex = 0;
            report.Controls.AddRange(new Control[] {
                new Label { Text = "Format raportu", AutoSize = true }, this.formatCB,
                new Label { Text = "Plik raportu", AutoSize = true }, this.pathTB,
                Button("browseButton", "Wybierz plik...", this.browseButton_Click),
                Button("generateButton", "Generuj", this.generateButton_Click) });

            var tabs = new TabControl { Name = "tabs", Dock = DockStyle.Fill };
            tabs.TabPages.Add(Page("Ściany", walls));
            tabs.TabPages.Add(Page("Nadproża", this.beamItemsView, beams));
            tabs.TabPages.Add(Page("Raport", report));

            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            // Sets FormResult before DialogResult.Cancel closes the form. CancelButton makes Esc
            // take the same path.
            Button cancel = Button("cancelButton", "Anuluj", (s, e) => this.FormResult = LandarexFormResult.Cancelled);
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Dock = DockStyle.Right;
            bottom.Controls.Add(cancel);

            this.Controls.Add(tabs);
            this.Controls.Add(bottom);
            this.CancelButton = cancel;
            this.Text = "Landarex";
            this.Size = new System.Drawing.Size(1150, 600);
            this.StartPosition = FormStartPosition.CenterScreen;

            this.blockCB.SelectedIndexChanged += (s, e) => this.ShowThickness();
            this.insulationCB.SelectedIndexChanged += (s, e) => this.ShowThickness();
            this.uNUD.ValueChanged += (s, e) => this.ShowThickness();
            // Re-raises the view's selection with the form as sender, so the command subscribes
            // only to the form.
            this.beamItemsView.HoleSelected += (s, e) => HoleSelected?.Invoke(this, e);
        }

        public event EventHandler DatabaseLoaded;
        public event EventHandler<HoleSelectedEventArgs> HoleSelected;
        public event EventHandler ReportPrompt;

        public LandarexFormResult FormResult { get; private set; }

        public void SetFormData(string key, object value)
        {
            // A later call with the same key replaces the earlier value.
            this.formData[key] = value;
        }

        /// <summary>An absent key gives default(T).</summary>
        public T GetFormData<T>(string key)
        {
            // The stored value is cast straight to T. A value of another type, or null with a
            // non-nullable T, throws instead of giving default.
            return this.formData.TryGetValue(key, out object value) ? (T)value : default;
        }

        /// <summary>
        /// Fills the lists from the installed groups tagged "-block", "-insulation" and "-beams",
        /// preselects the block named like the "material" of the selected wall, and lets the command
        /// find the openings for the beams before they are shown.
        /// </summary>
        public void LoadDatabase(LandarexDatabase database)
        {
            // Starts each showing as Cancelled, so closing the window without an action button
            // never reports an earlier run's result.
            this.FormResult = LandarexFormResult.Cancelled;
            List<DbNode> blocks = Leaves(database.FindGroup("-block"));
            this.blockCB.Items.Clear();
            this.blockCB.Items.AddRange(blocks.ToArray());
            // Falls back to the first block when "material" is absent or names no block. If there
            // are no blocks, nothing is selected.
            this.blockCB.SelectedItem = blocks.FirstOrDefault(b => b.Name == this.GetFormData<string>("material")) ?? blocks.FirstOrDefault();
            this.insulationCB.Items.Clear();
            // "(brak)" is a string, not a DbNode, so choosing it makes Thickness() give 0 and
            // insertWall store null insulation.
            this.insulationCB.Items.Add("(brak)");
            this.insulationCB.Items.AddRange(Leaves(database.FindGroup("-insulation")).ToArray());
            // Selects index 1, the first real insulation, when one exists. With no "-insulation"
            // leaves, Count is 1 and index 0, "(brak)", is selected.
            this.insulationCB.SelectedIndex = Math.Min(1, this.insulationCB.Items.Count - 1);

            DbNode beams = database.FindGroup("-beams");
            // "beams" is stored before DatabaseLoaded fires, so a subscriber can read it. Holes
            // are read only after the event, so openings a subscriber stores under "holes" during
            // it are what the view shows; otherwise the view gets null.
            this.SetFormData("beams", beams);
            this.beamItemsView.LoadData(beams);
            DatabaseLoaded?.Invoke(this, EventArgs.Empty);
            this.beamItemsView.Holes = this.GetFormData<List<HoleType>>("holes");
        }

        /// <summary>The insulation thickness in metres that brings the block wall to the target U value.</summary>
        double Thickness()
        {
            var block = this.blockCB.SelectedItem as DbNode;
            var insulation = this.insulationCB.SelectedItem as DbNode;
            if (block == null || insulation == null)
            {
                return 0;
            }
            // Passes the block layer, the insulation's conductivity and the target U, with
            // ThicknessRounding as the step the result is rounded up to.
            return Tools.GetInsulationThickness(new LayerItem(block), new LayerItem(insulation).Conductivity, (double)this.uNUD.Value, ThicknessRounding);
        }

        void ShowThickness()
        {
            // Metres to millimetres with no decimals: 0.12 shows as "120", and 0 when no
            // insulation applies.
            this.thicknessLabel.Text = (this.Thickness() * 1000).ToString("0");
        }

        void Finish(LandarexFormResult result)
        {
            this.FormResult = result;
            // DialogResult.OK closes the form when it is shown modally. FormResult then tells the
            // command which action to carry out.
            this.DialogResult = DialogResult.OK;
        }

        void insertWallButton_Click(object sender, EventArgs e)
        {
            this.SetFormData("block", this.blockCB.SelectedItem);
            // The "as" cast stores null when "(brak)" is chosen.
            this.SetFormData("insulation", this.insulationCB.SelectedItem as DbNode);
            this.SetFormData("thickness", this.Thickness());
            this.Finish(LandarexFormResult.InsertWall);
        }

        void loadMaterialButton_Click(object sender, EventArgs e)
        {
            this.SetFormData("block", this.blockCB.SelectedItem);
            this.Finish(LandarexFormResult.LoadMaterial);
        }

        void insertBeamsButton_Click(object sender, EventArgs e)
        {
            // The chosen sets are written into the openings before the form closes, so the command
            // sees them when it reads the result.
            this.beamItemsView.Insert();
            this.Finish(LandarexFormResult.InsertBeams);
        }

        void browseButton_Click(object sender, EventArgs e)
        {
            // FilterIndex counts from 1, hence the +1 on the format's index.
            using (var dialog = new SaveFileDialog { Filter = "CSV|*.csv|PDF|*.pdf|XLS|*.xlsx", FilterIndex = this.formatCB.SelectedIndex + 1 })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.pathTB.Text = dialog.FileName;
                }
            }
        }

        void generateButton_Click(object sender, EventArgs e)
        {
            // Unlike the other actions, the form stays open. The ReportPrompt subscriber reads
            // "report" and "repformat", which are set just before the event fires.
            this.SetFormData("report", this.pathTB.Text);
            this.SetFormData("repformat", this.formatCB.SelectedIndex);
            ReportPrompt?.Invoke(this, EventArgs.Empty);
        }

        static List<DbNode> Leaves(DbNode group)
        {
            // Nodes tagged "-h" are left out of the block and insulation lists.
            return DbNode.FindLeafs(group).Where(n => !n.Taglist.ContainsKey("-h")).ToList();
        }

        static Button Button(string name, string text, EventHandler click)
        {
            var button = new Button { Name = name, Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }

        static TabPage Page(string text, params Control[] controls)
        {
            var page = new TabPage(text);
            page.Controls.AddRange(controls);
            return page;
        }
    }
}
