using System;
using System.Collections;
using System.Windows.Forms;
using GPSLoggerVideoLink3.Data;

namespace GPSLoggerVideoLink3.Controls
{
    public class GPSGraphTrackCtrl : UserControl
    {
        public ArrayList selgpsTrajectory = new ArrayList();
        public ArrayList selgpsTrajectory2 = new ArrayList();
        public ArrayList sellapDataList = new ArrayList();
        public ProjectData prjData;
        public int wPlayPoint;
        public int drawMaxX, drawMaxY, drawMinX, drawMinY, bDrawCentorX, bDrawCentorY;
        public void drawGpsMapData(int p1, int p2) { }
    }
}
