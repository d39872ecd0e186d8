/*
 * Declares a delegate type with the standard sender and EventArgs event-handler signature.
 */
using System;
using System.Windows.Forms;

namespace GPSLoggerVideoLink3.Controls
{
    public delegate void ChangeEventHandler(object sender, EventArgs e);
}
