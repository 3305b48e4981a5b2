using System;
using System.Windows.Forms;

namespace BelvoNexDemo1
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game even when Run throws.
            using (DemoGame game = new DemoGame())
            {
                try
                {
                    game.Run();
                }
                catch (Exception e)
                {
                    // Only the exception message is shown before the game is disposed.
                    MessageBox.Show(e.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
