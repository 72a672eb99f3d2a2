/*
 * Fills a catalogue panel and a lintel-choice grid for wall openings. LoadData takes a group node,
 * lists its visible leaf entries in the tree and selects the first one. Through AfterSelect, that
 * selection shows the entry's grouped parameters and picture and raises SelectedItemChanged.
 * Assigning Holes rebuilds the grid with one row per opening, and each row keeps its HoleType in
 * Tag; picking a row raises HoleSelected. Insert is called once lintels have been chosen: it
 * writes each row's choice back into the same HoleType objects the caller passed in through Holes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using CyveVik;
namespace Landarex.AddIn
{
    public class BeamItemsView : UserControl, IItemsView
    {
        /// <summary>
        /// Brand blue used for the parameter group headers and for the box behind a selected tree
        /// node; bnormal is the brush the constructor makes from it.
        /// </summary>
        Color normal = Color.FromArgb(0, 89, 167);
        Brush bnormal;
        DbNode selectedItem;
        /// <summary>
        /// Images keyed by file path, so reselecting an entry with the same picture reuses the
        /// loaded image instead of reading the file again.
        /// </summary>
        Dictionary<string, Image> picCache = new Dictionary<string, Image>();
        public BeamItemsView()
        {
            this.InitializeComponent();
            this.bnormal = new SolidBrush(this.normal);
            this.tabControl.SelectedTab = this.tabPage3;
        }

        public DbNode SelectedItem
        {
            get
            {
                return this.selectedItem;
            }
        }

        public event EventHandler<DbNodeEventArgs> SelectedItemChanged;
        public event EventHandler<HoleSelectedEventArgs> HoleSelected;
        List<HoleType> holes = new List<HoleType>();
        public List<HoleType> Holes
        {
            get
            {
                return this.holes;
            }

            set
            {
                // Only replacing the whole list rebuilds the grid, because this setter is the only
                // caller of SetHoles; changing items inside the list leaves the rows as they were.
                this.holes = value;
                this.SetHoles();
            }
        }

        /// <summary>
        /// Reads cell 3 of each row, the lintel cell that SetHoles adds last. For Ok rows the combo
        /// value may be the BeamTypeSet itself or a string; a string is matched by name against
        /// PossibleBeams, and First throws if no name matches. Rows with any other status get
        /// SelectedBeams cleared to null.
        /// </summary>
        public void Insert()
        {
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                HoleType hole = row.Tag as HoleType;
                if (hole.HoleStatus == HoleType.Status.Ok)
                {
                    var value = row.Cells[3].Value;
                    if (value is string)
                    {
                        hole.SelectedBeams = hole.PossibleBeams.Where(n => n.Name == (string)value).First();
                    }
                    else if (value is BeamTypeSet)
                    {
                        hole.SelectedBeams = value as BeamTypeSet;
                    }
                    else
                    {
                        // An empty combo cell, whose value is null, also ends up here.
                        throw new Exception("Fatal Error: Cannot find BeamTypeSet.");
                    }
                }
                else
                {
                    hole.SelectedBeams = null;
                }
            }
        }

        /// <summary>
        /// A null node is ignored. An exception from building the tree, including from displaying
        /// the first selected entry, is logged against the node instead of propagating.
        /// </summary>
        public void LoadData(DbNode groupNode)
        {
            if (groupNode != null)
            {
                try
                {
                    this.SetItems(groupNode);
                }
                catch (Exception e)
                {
                    EventLog.Message(string.Format("BeamItemsView.LoadData({0}) => ", groupNode?.Name) + e.Message, MessageType.Error, groupNode);
                }
            }
        }
        public void SetImageList(ImageList list)
        {
        }

        /// <summary>
        /// Each row gets four cells in the order index, width, wall thickness, lintel, and Insert
        /// relies on the lintel cell being at index 3. Only Ok openings get an editable combo
        /// filled from PossibleBeams. Other statuses get a read-only message, and
        /// NoSuitableBeamFound and Undetermined share one text. Every lintel cell keeps the status
        /// in its Tag.
        /// </summary>
        void SetHoles()
        {
            this.dataGridView.Rows.Clear();
            if (this.holes != null)
            {
                foreach (HoleType hole in this.holes)
                {
                    DataGridViewRow row = new DataGridViewRow();
                    row.Tag = hole;
                    // hINDEX, W, TH, BTS
                    var cell1 = new DataGridViewTextBoxCell();
                    cell1.Value = hole.Index;
                    row.Cells.Add(cell1);
                    cell1.ReadOnly = true;
                    var cell2 = new DataGridViewTextBoxCell();
                    cell2.Value = hole.W;
                    row.Cells.Add(cell2);
                    cell2.ReadOnly = true;

                    var cell3 = new DataGridViewTextBoxCell();
                    cell3.Value = hole.Th;
                    row.Cells.Add(cell3);
                    cell3.ReadOnly = true;
                    var status = hole.HoleStatus;
                    switch (status)
                    {
                        case HoleType.Status.Ok:
                            var cell4 = new DataGridViewComboBoxCell();

                            cell4.Items.AddRange(hole.PossibleBeams.ToArray());
                            // The combo shows the current SelectedBeams, which has to be one of
                            // the items added above for the cell to display it.
                            cell4.Value = hole.SelectedBeams;
                            cell4.DisplayMember = nameof(BeamTypeSet.Name);
                            cell4.Tag = hole.HoleStatus;
                            row.Cells.Add(cell4);
                            break;
                        case HoleType.Status.NoSpaceForBeam:
                            var cell5 = new DataGridViewTextBoxCell();
                            cell5.Value = "Brak wymaganej przestrzeni lub podparcia";
                            cell5.Tag = hole.HoleStatus;
                            row.Cells.Add(cell5);
                            cell5.ReadOnly = true;
                            break;
                        case HoleType.Status.NoSuitableBeamFound:
                        case HoleType.Status.Undetermined:
                            var cell6 = new DataGridViewTextBoxCell();
                            cell6.Value = "Nie można dopasować nadproża";
                            cell6.Tag = hole.HoleStatus;
                            row.Cells.Add(cell6);
                            cell6.ReadOnly = true;
                            break;
                    }

                    this.dataGridView.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Appends to the grid without clearing it, because DisplayItem clears it first. Each group
        /// key gets one bold header row in brand colours, followed by a name/value row for each
        /// parameter in that group.
        /// </summary>
        void SetParameterGroup(
            Dictionary<string, List<Parameter>> grouping)
        {
            var headerStyle = new DataGridViewCellStyle();
            headerStyle.BackColor = this.normal;
            headerStyle.ForeColor = Color.White;
            headerStyle.SelectionBackColor = Color.DodgerBlue;
            headerStyle.SelectionForeColor = Color.White;
            headerStyle.Font = new Font(this.itemDGV.Font, FontStyle.Bold);
            foreach (KeyValuePair<string, List<Parameter>> pair in grouping)
            {
                var row = new DataGridViewRow();
                row.Cells.Add(new DataGridViewTextBoxCell());
                row.DefaultCellStyle = headerStyle;
                row.Cells[0].Value = pair.Key;
                this.itemDGV.Rows.Add(row);
                foreach (Parameter p in pair.Value)
                {
                    this.itemDGV.Rows.Add(new object[] { p.Name, p.Value });
                }
            }
        }

        /// <summary>
        /// Maps a parameter's group id to a heading. All listed ids share one heading, so
        /// parameters from groups 1, 2, 5, 901 and 905 end up under a single header. An id that
        /// isn't listed makes the lookup in DisplayItem throw.
        /// </summary>
        private Dictionary<int, string> revitGroupNames = new Dictionary<int, string>
        {
            { 1, "Dane ogólne" },
            { 2, "Dane ogólne" },
            { 5, "Dane ogólne" },
            { 901, "Dane ogólne" },
            { 905, "Dane ogólne" }
        };

        /// <summary>
        /// Replaces the tree with the node's leaves, then follows first children down to a leaf and
        /// selects it. Assigning SelectedNode raises AfterSelect, so the first entry is displayed
        /// and announced straight away.
        /// </summary>
        void SetItems(DbNode dbnode)
        {
            this.itemsTV.Nodes.Clear();
            this.itemsTV.Nodes.AddRange(this.SetNodes(dbnode).ToArray());
            this.itemsTV.ExpandAll();
            if (this.itemsTV.Nodes.Count > 0)
            {
                TreeNode node = this.itemsTV.Nodes[0];
                while (node.Nodes.Count > 0)
                {
                    node = node.Nodes[0];
                }
                this.itemsTV.SelectedNode = node;
                this.itemsTV.Focus();
            }
        }

        Image GetImage(String file)
        {
            if (this.picCache.ContainsKey(file))
            {
                return this.picCache[file];
            }
            else
            {
                // Image.FromFile throws for a missing or unreadable file, and in that case nothing
                // is cached.
                var img = Image.FromFile(file);
                this.picCache[file] = img;
                return img;
            }
        }

        /// <summary>
        /// Yields one flat tree node per leaf, skipping leaves tagged "-h". Each node keeps its
        /// DbNode in Tag so that AfterSelect can read it back.
        /// </summary>
        private IEnumerable<TreeNode> SetNodes(
            DbNode dbNode)
        {
            List<DbNode> nodes = dbNode.FindLeafs();
            foreach (DbNode node in nodes)
            {
                if (!node.Taglist.ContainsKey("-h"))
                {
                    yield return new TreeNode(node.Name) { Tag = node };
                }
            }
        }

        /// <summary>
        /// With no parameters nothing changes, and the previous entry's grid and picture stay on
        /// screen. Otherwise hidden "-h" parameters are left out of the grouping and the grid is
        /// cleared. Every "-pic" parameter that has a value is loaded, hidden ones included, so the
        /// last one wins.
        /// </summary>
        void DisplayItem(
            DbNode item)
        {
            Dictionary<string, List<Parameter>> grouping = null;
            if (item.Parameters.Count > 0)
            {
                grouping = item.Parameters.Where(p => !p.Taglist.ContainsKey("-h"))
                    .GroupBy(v => this.revitGroupNames[v.RevitGroupId])
                    .ToDictionary(k => k.Key, k => k.ToList());

                this.itemDGV.Rows.Clear();
                foreach (Parameter param in item.Parameters)
                {
                    if (param.Taglist.ContainsKey("-pic") && !String.IsNullOrEmpty(param.Value))
                    {
                        this.pictureBox.Image = this.GetImage(param.Value);
                        // The picture box zooms the image, so filling its background with the
                        // image's top-left pixel colour makes the bands around the image match its
                        // edge.
                        this.pictureBox.BackColor = (this.pictureBox.Image as Bitmap).GetPixel(0, 0);
                    }
                }

                this.SetParameterGroup(grouping);
            }
        }

        /// <summary>
        /// The entry is displayed before it is stored and announced, so listeners get a selection
        /// whose details are already on screen.
        /// </summary>
        private void itemsTV_AfterSelect(object sender, TreeViewEventArgs e)
        {
            DbNode selected = (DbNode)e.Node.Tag;
            this.DisplayItem(selected);
            this.selectedItem = selected;
            SelectedItemChanged?.Invoke(this, new DbNodeEventArgs(selected));
        }

        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one row is selected, and the event passes that row's
            // HoleType from Tag.
            if (this.dataGridView.SelectedRows.Count > 0)
            {
                HoleType hole = this.dataGridView.SelectedRows[0].Tag as HoleType;
                HoleSelected?.Invoke(this, new HoleSelectedEventArgs(hole));
            }
        }

        private void dataGridView_MouseEnter(object sender, EventArgs e)
        {
            // The parent form turns 70% opaque while the pointer is over the hole grid, and
            // MouseLeave returns it to fully opaque.
            this.ParentForm.Opacity = 0.7;
        }

        private void dataGridView_MouseLeave(object sender, EventArgs e)
        {
            this.ParentForm.Opacity = 1.0;
        }

        /// <summary>
        /// Draws the text up to and including its last 'x' in the normal font and the rest in bold
        /// just after it. For example, "N 120x240" gives a plain "N 120x" and a bold "240". With no
        /// 'x', LastIndexOf returns -1, the split point is 0, and the whole text is drawn plain. A
        /// selected node gets a brand-blue box sized to fit both parts, with white text.
        /// </summary>
        private void itemsTV_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            int lastindex = e.Node.Text.LastIndexOf('x') + 1;
            Font boldFont = new Font(this.itemsTV.Font, FontStyle.Bold);

            string txt1 = e.Node.Text.Substring(0, lastindex);
            string txt2 = e.Node.Text.Substring(lastindex);
            if (String.IsNullOrEmpty(txt1))
            {
                txt1 = e.Node.Text;
                txt2 = string.Empty;
            }
            var size1 = e.Graphics.MeasureString(txt1, this.itemsTV.Font);
            var size2 = e.Graphics.MeasureString(txt2, boldFont);

            var rect = new RectangleF(e.Bounds.X, e.Bounds.Y, size1.Width + size2.Width, size1.Height);
            if ((e.State & TreeNodeStates.Selected) != 0)
            {
                e.Graphics.FillRectangle(this.bnormal, rect);
                e.Graphics.DrawString(txt1, this.itemsTV.Font, Brushes.White, rect);
                e.Graphics.DrawString(txt2, boldFont, Brushes.White, e.Bounds.X + size1.Width, e.Bounds.Y);
            }
            else
            {
                e.Graphics.DrawString(txt1, this.itemsTV.Font, Brushes.Black, rect);
                e.Graphics.DrawString(txt2, boldFont, Brushes.Black, e.Bounds.X + size1.Width, e.Bounds.Y);
            }
            // A new bold font is created on every paint, so it is released here.
            boldFont.Dispose();
        }

        /// <summary>
        /// Selects the node under the pointer on a press of any mouse button, right click included,
        /// which raises AfterSelect.
        /// </summary>
        private void itemsTV_MouseDown(object sender, MouseEventArgs e)
        {
            var node = this.itemsTV.GetNodeAt(e.X, e.Y);
            if (node != null)
            {
                this.itemsTV.SelectedNode = node;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components holds only container-registered items; the base call disposes the child
            // controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        System.ComponentModel.IContainer components;
        TableLayoutPanel tableLayoutPanel2;
        TreeView itemsTV;
        TabControl tabControl;
        TabPage tabPage3;
        DataGridView dataGridView;
        DataGridView itemDGV;
        PictureBox pictureBox;
        LinkPanel linkPanel;
        DataGridViewTextBoxColumn Column2;
        DataGridViewTextBoxColumn Column3;
        DataGridViewTextBoxColumn Column4;
        DataGridViewComboBoxColumn Column1;
        GroupBox familyGB;
        GroupBox paramsGB;
        GroupBox detailsGB;
        DataGridViewTextBoxColumn Column10;
        DataGridViewTextBoxColumn Column11;

        /// <summary>
        /// Lays out three columns of 20/60/20 percent. Parameters and picture sit on the left, the
        /// hole grid tab sits in the middle above the link panel, and the family tree sits on the
        /// right. The left and right boxes span all three rows.
        /// </summary>
        void InitializeComponent()
        {
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.paramsGB = new GroupBox();
            this.itemDGV = new DataGridView();
            this.Column10 = new DataGridViewTextBoxColumn();
            this.Column11 = new DataGridViewTextBoxColumn();
            this.pictureBox = new PictureBox();
            this.familyGB = new GroupBox();
            this.itemsTV = new TreeView();
            this.linkPanel = new LinkPanel();
            this.detailsGB = new GroupBox();
            this.tabControl = new TabControl();
            this.tabPage3 = new TabPage();
            this.dataGridView = new DataGridView();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            this.Column4 = new DataGridViewTextBoxColumn();
            this.Column1 = new DataGridViewComboBoxColumn();

            this.tableLayoutPanel2.SuspendLayout();
            this.paramsGB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.itemDGV)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.familyGB.SuspendLayout();
            this.detailsGB.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));

            this.tableLayoutPanel2.Controls.Add(this.paramsGB, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.familyGB, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.linkPanel, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.detailsGB, 1, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 184F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 68F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(1097, 474);
            this.tableLayoutPanel2.TabIndex = 4;
            // 
            // paramsGB
            // 
            this.paramsGB.Controls.Add(this.itemDGV);
            this.paramsGB.Controls.Add(this.pictureBox);
            this.paramsGB.Dock = DockStyle.Fill;
            this.paramsGB.Location = new System.Drawing.Point(3, 3);
            this.paramsGB.Name = "paramsGB";
            this.tableLayoutPanel2.SetRowSpan(this.paramsGB, 3);
            this.paramsGB.Size = new System.Drawing.Size(213, 468);
            this.paramsGB.TabIndex = 0;
            this.paramsGB.TabStop = false;
            this.paramsGB.Text = "Parametry";
            // 
            // itemDGV
            // 
            this.itemDGV.AllowUserToAddRows = false;
            this.itemDGV.AllowUserToDeleteRows = false;
            this.itemDGV.AllowUserToResizeRows = false;
            this.itemDGV.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.itemDGV.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.itemDGV.BackgroundColor = Color.White;
            this.itemDGV.BorderStyle = BorderStyle.None;
            this.itemDGV.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            this.itemDGV.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.itemDGV.ColumnHeadersVisible = false;
            this.itemDGV.Columns.AddRange(new DataGridViewColumn[] {
            this.Column10,
            this.Column11});
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle1.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = Color.WhiteSmoke;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.ControlText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
            this.itemDGV.DefaultCellStyle = dataGridViewCellStyle1;
            this.itemDGV.Dock = DockStyle.Fill;
            this.itemDGV.Location = new System.Drawing.Point(3, 16);
            this.itemDGV.Name = "itemDGV";
            this.itemDGV.ReadOnly = true;
            this.itemDGV.RowHeadersVisible = false;
            this.itemDGV.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.itemDGV.Size = new System.Drawing.Size(207, 203);
            this.itemDGV.TabIndex = 6;
            // 
            // Column10
            // 
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            dataGridViewCellStyle2.BackColor = Color.Gainsboro;
            dataGridViewCellStyle2.SelectionBackColor = Color.Gainsboro;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
            this.Column10.DefaultCellStyle = dataGridViewCellStyle2;
            this.Column10.HeaderText = "Column10";
            this.Column10.Name = "Column10";
            this.Column10.ReadOnly = true;
            // 
            // Column11
            // 
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.Column11.DefaultCellStyle = dataGridViewCellStyle3;
            this.Column11.HeaderText = "Column11";
            this.Column11.Name = "Column11";
            this.Column11.ReadOnly = true;
            // 
            // pictureBox
            // 
            this.pictureBox.Dock = DockStyle.Bottom;
            this.pictureBox.Location = new System.Drawing.Point(3, 219);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(207, 246);
            this.pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox.TabIndex = 7;
            this.pictureBox.TabStop = false;
            // 
            // familyGB
            // 
            this.familyGB.Controls.Add(this.itemsTV);
            this.familyGB.Dock = DockStyle.Fill;
            this.familyGB.Location = new System.Drawing.Point(880, 3);
            this.familyGB.Name = "familyGB";
            this.tableLayoutPanel2.SetRowSpan(this.familyGB, 3);
            this.familyGB.Size = new System.Drawing.Size(214, 468);
            this.familyGB.TabIndex = 0;
            this.familyGB.TabStop = false;
            this.familyGB.Text = "Rodziny";
            // 
            // itemsTV
            // 
            this.itemsTV.BackColor = Color.White;
            this.itemsTV.Dock = DockStyle.Fill;
            this.itemsTV.HideSelection = false;
            this.itemsTV.Location = new System.Drawing.Point(3, 16);
            this.itemsTV.Name = "itemsTV";
            this.itemsTV.Size = new System.Drawing.Size(208, 449);
            this.itemsTV.TabIndex = 1;
            this.itemsTV.DrawMode = TreeViewDrawMode.OwnerDrawText;
            this.itemsTV.DrawNode += new DrawTreeNodeEventHandler(this.itemsTV_DrawNode);
            this.itemsTV.AfterSelect += new TreeViewEventHandler(this.itemsTV_AfterSelect);
            this.itemsTV.MouseDown += new MouseEventHandler(this.itemsTV_MouseDown);
            // 
            // linkPanel
            // 
            this.linkPanel.Dock = DockStyle.Fill;
            this.linkPanel.Location = new System.Drawing.Point(222, 409);
            this.linkPanel.Name = "linkPanel";
            this.linkPanel.Size = new System.Drawing.Size(652, 62);
            this.linkPanel.TabIndex = 8;
            // 
            // detailsGB
            // 
            this.detailsGB.Controls.Add(this.tabControl);
            this.detailsGB.Dock = DockStyle.Fill;
            this.detailsGB.Location = new System.Drawing.Point(222, 3);
            this.detailsGB.Name = "detailsGB";
            this.tableLayoutPanel2.SetRowSpan(this.detailsGB, 2);
            this.detailsGB.Size = new System.Drawing.Size(652, 400);
            this.detailsGB.TabIndex = 9;
            this.detailsGB.TabStop = false;
            this.detailsGB.Text = "Dane szczegółowe";
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPage3);
            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(3, 16);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(646, 381);
            this.tabControl.TabIndex = 4;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.dataGridView);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(638, 355);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Dobierz elementy";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeColumns = false;
            this.dataGridView.AllowUserToResizeRows = false;
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            dataGridViewCellStyle4.BackColor = SystemColors.Window;
            dataGridViewCellStyle4.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle4.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = SystemColors.HighlightText;
            this.dataGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView.BackgroundColor = Color.White;
            this.dataGridView.BorderStyle = BorderStyle.None;
            DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
            dataGridViewCellStyle5.Alignment = DataGridViewContentAlignment.TopCenter;
            dataGridViewCellStyle5.BackColor = SystemColors.Control;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle5.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle5.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle5.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle5.WrapMode = DataGridViewTriState.False;
            this.dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle5;
            this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column1});
            DataGridViewCellStyle dataGridViewCellStyle6 = new DataGridViewCellStyle();
            dataGridViewCellStyle6.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle6.BackColor = SystemColors.Window;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle6.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle6.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle6.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle6.WrapMode = DataGridViewTriState.True;
            this.dataGridView.DefaultCellStyle = dataGridViewCellStyle6;
            this.dataGridView.Dock = DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(3, 3);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new System.Drawing.Size(632, 349);
            this.dataGridView.TabIndex = 2;
            this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
            this.dataGridView.MouseEnter += new System.EventHandler(this.dataGridView_MouseEnter);
            this.dataGridView.MouseLeave += new System.EventHandler(this.dataGridView_MouseLeave);
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.Column2.HeaderText = "Nr otworu";
            this.Column2.Name = "Column2";
            this.Column2.Width = 78;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.Column3.HeaderText = "Szerokość otworu [mm]";
            this.Column3.Name = "Column3";
            this.Column3.Width = 142;
            // 
            // Column4
            // 
            this.Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.Column4.HeaderText = "Grubość ściany [mm]";
            this.Column4.Name = "Column4";
            this.Column4.Width = 130;
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column1.HeaderText = "Nadproże prefabrykowane";
            this.Column1.Name = "Column1";
            this.Column1.Resizable = DataGridViewTriState.True;
            this.Column1.SortMode = DataGridViewColumnSortMode.Automatic;
            // 
            // BeamItemsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Name = "BeamItemsView";
            this.Size = new System.Drawing.Size(1097, 474);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.paramsGB.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.itemDGV)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.familyGB.ResumeLayout(false);
            this.detailsGB.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
