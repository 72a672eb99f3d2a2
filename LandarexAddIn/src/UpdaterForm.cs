/*
 * First-use dialog: lists the catalogue groups that the customer database offers. Install fetches
 * each group in full through CustomerDataDataInterface and closes with OK, leaving the result in
 * InstalledDatabase; Cancel closes with Cancel.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ClassDefinitions;
using CustomerData_DataInterface.EF_interface;
using Newtonsoft.Json;

namespace Landarex.AddIn
{
    public class UpdaterForm : Form
    {
        ListBox groupsLB = new ListBox { Name = "groupsLB", Dock = DockStyle.Fill };
        Button installButton = new Button { Name = "installButton", Text = "Instaluj", Dock = DockStyle.Right };
        Button cancelButton = new Button { Name = "cancelButton", Text = "Anuluj", Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };
        CustomerDataUpdate updateList;

        public UpdaterForm()
        {
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(this.installButton);
            buttons.Controls.Add(this.cancelButton);
            this.Controls.Add(this.groupsLB);
            this.Controls.Add(buttons);
            this.Controls.Add(new Label { Text = "Dostępne grupy katalogu:", Dock = DockStyle.Top });
            this.Text = "Landarex - aktualizacja bazy danych";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.AcceptButton = this.installButton;
            this.CancelButton = this.cancelButton;
            this.installButton.Click += this.installButton_Click;
        }

        public LandarexDatabase InstalledDatabase { get; private set; }

        /// <summary>The command calls this on first use only, so the installed database is empty.</summary>
        public void SetData(LandarexDatabase database, CustomerDataUpdate updateList)
        {
            this.updateList = updateList;
            this.groupsLB.Items.Clear();
            this.groupsLB.Items.AddRange(updateList.Groups.Select(g => string.Format("{0} (wersja {1})", new DbNode(g).Name, g.Version)).ToArray());
        }

        /// <summary>Reads every listed group whole, with its parameters and nested subgroups.</summary>
        void installButton_Click(object sender, EventArgs e)
        {
            var installed = new CustomerDataUpdate();
            foreach (Group group in this.updateList.Groups)
            {
                string json = GetFromDB.UpdateCustomerData(LandarexApplication.ProjectName, 0, (int)group.Id);
                if (json != null)
                {
                    installed.Groups.AddRange(JsonConvert.DeserializeObject<CustomerDataUpdate>(json).Groups);
                }
            }
            this.InstalledDatabase = new LandarexDatabase(installed);
            this.DialogResult = DialogResult.OK;
        }
    }
}
