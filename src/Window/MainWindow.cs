using System;
using System.Windows.Forms;

namespace GPSLoggerVideoLink3.Window
{
    public class MainWindow : Form
    {
        public int startSector;
    }
}
