using System.Linq;
using System.Windows.Forms;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.XmlTemplateManager;
using Xunit;

namespace ElveRo.Tests
{
    /// <summary>
    /// The device templates and the configurator's main window as Program.Main loads and starts
    /// them, for the tests that work through them.
    /// </summary>
    internal static class ProgramStart
    {
        internal static LanverexObjectManager Templates(string sLanguage = "en")
        {
            var templates = new LanverexObjectManager();
            Assert.True(templates.LoadIndex(sLanguage, Program.TemplateVersionStruct, Program.TemplateVersionContent));
            return templates;
        }

        internal static MainForm MainWindow()
        {
            var mainForm = new MainForm();
            mainForm.objectManager = Templates(mainForm.languageManager.CurrentLanguage);
            mainForm.Show();
            Application.DoEvents();
            return mainForm;
        }

        /// <summary>
        /// Closes the main window and its views, their changes dropped.
        /// </summary>
        internal static void Close(MainForm mainForm)
        {
            foreach (ViewForm view in mainForm.Views.ToList())
            {
                view.Document.IsModified = false;
                view.Close();
            }
            mainForm.Dispose();
        }
    }
}
