/*
 * Runs the game and, if any exception escapes, shows its message in an error box instead of an
 * unhandled crash; the using block disposes the game when Run returns or throws.
 */
using System;

namespace Demo
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                using (DemoGame game = new DemoGame())
                {
                    game.Run();
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
    }
}
