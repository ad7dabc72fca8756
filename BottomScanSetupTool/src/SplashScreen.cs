using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    /// <summary>
    /// Shown while the given task runs; closes itself once the task has ended.
    /// </summary>
    public class SplashScreen : Form
    {
        public SplashScreen(Task task)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ClientSize = new Size(480, 300);
            BackgroundImage = Properties.Resources.splash_screen_with_logo;
            BackgroundImageLayout = ImageLayout.Zoom;
            // The continuation runs on the UI thread, so Close happens inside the modal loop.
            Shown += (s, e) => task.ContinueWith(t => Close(), TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
