/*
 * Opens the main form as a modal dialog and blocks until it closes.
 */
namespace TAF.UI
{
    public class UIManager
    {
        public static void Start()
        {
            MainForm mainForm = new MainForm();
            mainForm.ShowDialog();
        }
    }
}
