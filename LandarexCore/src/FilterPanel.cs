/*
 * A WinForms user control stacks one UIFilterItem per filter name in a single-column table and
 * raises FilterChanged when a selection changes. It records whether each filter currently has a
 * selection. AddFilters builds the rows and must run before ResetFilters. ResetFilters refreshes
 * the option lists from the "-filter"-tagged parameters of the given nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms.VisualStyles;

namespace Landarex.Core
{
    public class FilterPanel : System.Windows.Forms.UserControl
    {
        private IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Panel panel1;
        Dictionary<string, UIFilterItem> filterControls = new Dictionary<string, UIFilterItem>();
        /// <summary>
        /// True while a filter has a non-empty selection. ResetFilters leaves those filters
        /// untouched so the user's choice is kept.
        /// </summary>
        Dictionary<string, bool> selectedFilters = new Dictionary<string, bool>();

        public FilterPanel()
        {
            InitializeComponent();
        }

        public event EventHandler<FilterChangedEventArgs> FilterChanged;

        void ItemSelected(object sender, EventArgs e)
        {
            // Finds the filter name by matching the sending control by reference against the
            // registered items.
            var s = filterControls.FirstOrDefault((v) => v.Value == sender);
            // A null or empty selection counts as cleared, so the filter becomes eligible for
            // rebuilding again.
            selectedFilters[s.Key] = !string.IsNullOrEmpty(s.Value.SelectedItem);
            FilterChanged?.Invoke(this, new FilterChangedEventArgs(s.Key, s.Value.SelectedItem));
        }

        public void AddFilters(Dictionary<string, List<string>> filters)
        {
            var cnt = filters.Count;
            var i = 0;
            foreach (var item in filters)
            {
                selectedFilters[item.Key] = false;
                var l = new UIFilterItem();
                filterControls[item.Key] = l;
                // Row index i places items top to bottom in the dictionary's enumeration order.
                tableLayoutPanel.Controls.Add(l, 0, i);
                l.Dock = System.Windows.Forms.DockStyle.Fill;
                i++;
                l.SetFilter(item.Key, item.Value);

                l.SelectionChanged += ItemSelected;
            }

            var h = tableLayoutPanel.Controls[0].Height;
            // The first row's height is used for every row. For example, 3 rows of height 30 give
            // 3*(30+8)+27 = 141, where 27 matches the bottom panel's height.
            MinimumSize = new System.Drawing.Size(440, cnt * (h + 8) + 27);
        }

        public void ResetFilters(IList<DbNode> items)
        {
            // fitler by all items
            // do not get all parameters
            var options = items.SelectMany(pp => pp.Parameters).Where(tt => tt.Taglist.ContainsKey("-filter")).GroupBy(k => k.Name).ToDictionary(k => k.Key, k => k.Select(v => v.Value).Distinct().ToList());
            // Expects every tagged parameter name to have been added by AddFilters, since the
            // control is looked up by indexer.
            foreach (var item in options)
            {
                //rebuild only filters which were not selected
                if (!selectedFilters.ContainsKey(item.Key) || !selectedFilters[item.Key])
                {
                    filterControls[item.Key].SetFilter(item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// Builds the same name-to-distinct-values map either from this node's own parameters or
        /// from the leaves of all its subgroups.
        /// </summary>
        Dictionary<string, List<string>> GetFilters(DbNode subgroup, bool leaf = true)
        {
            if (leaf)
            {
                return subgroup.Parameters.Where(tt => tt.Taglist.ContainsKey("-filter")).GroupBy(k => k.Name).ToDictionary(k => k.Key, k => k.Select(v => v.Value).Distinct().ToList());
            }

            return subgroup.Subgroups.SelectMany(g => g.FindLeafs()).SelectMany(pp => pp.Parameters).Where(tt => tt.Taglist.ContainsKey("-filter")).GroupBy(k => k.Name).ToDictionary(k => k.Key, k => k.Select(v => v.Value).Distinct().ToList());
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            panel1 = new System.Windows.Forms.Panel();
            SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            tableLayoutPanel.AutoSize = true;
            tableLayoutPanel.BackColor = System.Drawing.Color.White;
            tableLayoutPanel.ColumnCount = 1;
            tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.RowCount = 1;
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel.Size = new System.Drawing.Size(504, 121);
            tableLayoutPanel.TabIndex = 0;
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.Color.FromArgb(0, 89, 167);
            panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            panel1.Location = new System.Drawing.Point(0, 121);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(504, 27);
            panel1.TabIndex = 1;
            // 
            // FilterPanel
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            Controls.Add(tableLayoutPanel);
            Controls.Add(panel1);
            Name = "FilterPanel";
            Size = new System.Drawing.Size(504, 148);
            ResumeLayout(false);
            PerformLayout();
        }
    }

    /// <summary>
    /// Carries the changed filter's name and its newly selected value.
    /// </summary>
    public class FilterChangedEventArgs
    {
        private string filter;
        private string value;

        public string Filter => filter;

        public string Value => value;

        public FilterChangedEventArgs(string filter, string value)
        {
            this.filter = filter;
            this.value = value;
        }
    }
}
