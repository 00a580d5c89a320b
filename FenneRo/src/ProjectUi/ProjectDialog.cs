/*
 * The Project Settings dialog: the tabbed OK/Cancel dialog of the options, with its own title.
 */
namespace ProjectUi
{
    /// <summary>
    /// Receives the project's diagnostic messages.
    /// </summary>
    public delegate void DebugWriteCallback(string message);

    public class ProjectDialog : OptionsUi.OptionsDialog
    {
        public ProjectDialog()
        {
            this.Text = "Project Settings";
        }
    }
}
