using System;
using System.Windows.Forms;

namespace WinFormDemo
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form1 form = new Form1();
            // One simulation frame and repaint about every 16 ms while the window is open.
            Timer timer = new Timer();
            timer.Interval = 16;
            timer.Tick += delegate { form.Refresh(); };
            timer.Start();
            Application.Run(form);
        }
    }
}
