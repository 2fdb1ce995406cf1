using System.Windows.Forms;
using TAF.Workflow;

namespace TAF.UI
{
    /// <summary>
    /// Settings window of the interactive mode: shows the run's settings; Run closes it and the run goes on with them.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// The grid and button are public fields, so code holding the form can reach them.
        /// </summary>
        public PropertyGrid SettingsGrid = new PropertyGrid();
        public Button RunButton = new Button();

        public MainForm()
        {
            Text = "TAF";
            SettingsGrid.Dock = DockStyle.Fill;
            SettingsGrid.SelectedObject = Program.Settings;
            RunButton.Text = "Run";
            RunButton.Dock = DockStyle.Bottom;
            // When the form is shown modally, a click on Run closes it with DialogResult.OK;
            // AcceptButton makes Enter do the same.
            RunButton.DialogResult = DialogResult.OK;
            AcceptButton = RunButton;
            Controls.Add(SettingsGrid);
            Controls.Add(RunButton);
        }
    }
}
