/*
 * Turns logged GPS rows into drawings on a GDI+ Graphics: a track map, start, end, stop and
 * low-speed markers, and a per-lap speed graph with its frame. Each row is a string array, and a
 * row whose first field is "PATH" separates paths. Coordinates come either as NMEA-style
 * ddmm.ffffff text with hemisphere letters or as decimal degrees. getDrawBaseData runs first on a
 * DrawGPSBaseData from drawBaseData_Initialize; it stores the bounding box in millionths of a
 * degree, the box centre (aveX/aveY) and the scale in those units per pixel. DrawCause, DrawGps,
 * GetBitMapPosition and drawGPSDecorPoint read that state, and GetLongitudePosition maps a pixel
 * back to degrees. AnalyzeLapList groups rows by lap into records that DrawGraph looks up.
 */
using System;
using System.Collections;
using System.Drawing;
using GPSLoggerVideoLink3.Data;

namespace GPSLoggerVideoLink3.Common
{
    public class GPSDrawData
    {
        /// <summary>
        /// Pixels taken off the visible width and height before the scale is worked out, so the
        /// track is fitted into a slightly smaller area than the surface.
        /// </summary>
        public const int CONS_COURCEVIEW_MARGIN_PIXEL = 10;

        /// <summary>
        /// Diameter in pixels of the start and end dots; the drawing offset of 3 is half of it,
        /// which centres each dot on its point.
        /// </summary>
        private const int CONS_GPSTRAJECTORY_STARTEND_POINT_SIZE = 6;

        private const int CONS_GPSTRAJECTORY_STOP_POINT_SIZE = 6;

        /// <summary>
        /// Mode strings compared against the mode argument of drawGPSDecorPoint; each call draws
        /// one kind of marker.
        /// </summary>
        public const string CONS_GPSTRAJECTORY_GPSPOINT_DECOEMODE_START = "start";

        public const string CONS_GPSTRAJECTORY_GPSPOINT_DECOEMODE_END = "end";

        public const string CONS_GPSTRAJECTORY_GPSPOINT_DECOEMODE_STOP = "stop";

        public const string CONS_GPSTRAJECTORY_GPSPOINT_DECOEMODE_LOWSPEED = "lowspeed";

        /// <summary>
        /// Speed limit, in the units of field 7, at or below which a point starts a highlighted
        /// segment in lowspeed mode.
        /// </summary>
        private const double CONS_GPSTRAJECTORY_LOWSPEED_TMP = 1.07991D;

        /// <summary>
        /// Scans every non-PATH row once, converts it to millionths of a degree and widens the
        /// min/max box in drawGPSBaseData. It then sets the scale and centre that every later
        /// drawing call uses. The state must come from drawBaseData_Initialize, because the bounds
        /// only shrink from long.MaxValue and grow from 0. The two ref flags and isSouthLatitude
        /// are only ever set to true here and are never cleared.
        /// </summary>
        public static DrawGPSBaseData getDrawBaseData(Graphics gr, ArrayList causeData, DrawGPSBaseData drawGPSBaseData, int latitudeIndex, int longitudeIndex, bool analyseNmea, ref bool isWestLongitude, ref bool isSsouthLatitude)
        {
            int pathCount = 0;
            for(int i = 0;i < causeData.Count;i++)
            {
                string[] fields = (string[])causeData[i];
                if(fields[0].Equals("PATH"))
                {
                    pathCount++;
                    continue;
                }
                if(analyseNmea)
                {
                    // The NMEA text is split at the dot. Of the whole part, the last two digits
                    // are minutes and the rest is degrees. The fractional part is read as
                    // millionths of a minute, so it scales correctly only with six digits. For
                    // example, "3539.500000" gives 35 + 39/60 + 500000·1e-6/60 = 35.65833 degrees.
                    string[] latitudeParts = fields[latitudeIndex].Split('.');
                    string[] longitudeParts = fields[longitudeIndex].Split('.');
                    double latitudeDegrees = double.Parse(latitudeParts[0].Substring(0, latitudeParts[0].Length - 2));
                    double latitudeMinutes = double.Parse(latitudeParts[0].Substring(latitudeParts[0].Length - 2)) / 60.0;
                    double latitudeFraction = double.Parse(latitudeParts[1]) * 1E-06 / 60.0;
                    double longitudeDegrees = double.Parse(longitudeParts[0].Substring(0, longitudeParts[0].Length - 2));
                    double longitudeMinutes = double.Parse(longitudeParts[0].Substring(longitudeParts[0].Length - 2)) / 60.0;
                    double longitudeFraction = double.Parse(longitudeParts[1]) * 1E-06 / 60.0;
                    double xValue = latitudeDegrees + latitudeMinutes + latitudeFraction;
                    double yValue = longitudeDegrees + longitudeMinutes + longitudeFraction;
                    // Hemisphere letters are read from fixed fields 4 and 6, whatever
                    // latitudeIndex and longitudeIndex are. A letter folds the value into 90 or
                    // 180 minus itself, so every stored value stays positive.
                    if(fields[4] == "S")
                    {
                        yValue = 90.0 - yValue;
                        isSsouthLatitude = true;
                        drawGPSBaseData.isSouthLatitude = true;
                    }
                    if(fields[6] == "W")
                    {
                        xValue = 180.0 - xValue;
                        isWestLongitude = true;
                    }
                    // Coordinates are kept as whole millionths of a degree, so 35.65833 becomes
                    // 35658330.
                    drawGPSBaseData.workX = (long)(xValue * 1000000.0);
                    drawGPSBaseData.workY = (long)(yValue * 1000000.0);
                }
                else
                {
                    double xValue = double.Parse(fields[latitudeIndex]);
                    double yValue = double.Parse(fields[longitudeIndex]);
                    // A negative decimal value is folded to 180 or 90 plus itself, e.g. -0.5
                    // becomes 179.5. This keeps it above the 0 that maxX and maxY start from.
                    if(xValue < 0.0)
                    {
                        xValue = 180.0 + xValue;
                        isWestLongitude = true;
                    }
                    if(yValue < 0.0)
                    {
                        yValue = 90.0 + yValue;
                        isSsouthLatitude = true;
                        drawGPSBaseData.isSouthLatitude = true;
                    }
                    drawGPSBaseData.workX = (long)(xValue * 1000000.0);
                    drawGPSBaseData.workY = (long)(yValue * 1000000.0);
                }
                if(drawGPSBaseData.workX < drawGPSBaseData.minX)
                {
                    drawGPSBaseData.minX = drawGPSBaseData.workX;
                }
                if(drawGPSBaseData.workX > drawGPSBaseData.maxX)
                {
                    drawGPSBaseData.maxX = drawGPSBaseData.workX;
                }
                if(drawGPSBaseData.workY < drawGPSBaseData.minY)
                {
                    drawGPSBaseData.minY = drawGPSBaseData.workY;
                }
                if(drawGPSBaseData.workY > drawGPSBaseData.maxY)
                {
                    drawGPSBaseData.maxY = drawGPSBaseData.workY;
                }
                drawGPSBaseData.aveX += drawGPSBaseData.workX;
                drawGPSBaseData.aveY += drawGPSBaseData.workY;
            }
            // The span on each axis is divided by the usable pixels, giving units per pixel. For
            // example, a 2,000,000 span on a 1010-pixel-wide surface gives 2,000,000 / 1000 =
            // 2000.
            drawGPSBaseData.midX = drawGPSBaseData.maxX - drawGPSBaseData.minX;
            drawGPSBaseData.midY = drawGPSBaseData.maxY - drawGPSBaseData.minY;
            drawGPSBaseData.midX /= gr.VisibleClipBounds.Width - CONS_COURCEVIEW_MARGIN_PIXEL;
            drawGPSBaseData.midY /= gr.VisibleClipBounds.Height - CONS_COURCEVIEW_MARGIN_PIXEL;
            // The larger ratio wins so the whole track fits on both axes. If both spans are zero
            // (a single point), scale keeps its previous value, which is 1 after initialisation.
            if(drawGPSBaseData.midX > 0f || drawGPSBaseData.midY > 0f)
            {
                drawGPSBaseData.scale = ((drawGPSBaseData.midX > drawGPSBaseData.midY) ? drawGPSBaseData.midX : drawGPSBaseData.midY);
            }
            // The centre is the midpoint of the box, not a mean of the points, and it replaces the
            // running sums added above.
            drawGPSBaseData.aveX = (drawGPSBaseData.maxX + drawGPSBaseData.minX) / 2;
            drawGPSBaseData.aveY = (drawGPSBaseData.maxY + drawGPSBaseData.minY) / 2;
            return drawGPSBaseData;
        }

        /// <summary>
        /// Draws the track from rows whose fields 0 and 1 hold decimal longitude and latitude. Each
        /// point is offset from the centre set by getDrawBaseData, divided by scale and placed
        /// relative to the middle of the clip area. Lines join successive points, and a PATH row
        /// starts a new unconnected run.
        /// </summary>
        public static void DrawCause(ArrayList causeData, Graphics gr, Pen pen, DrawGPSBaseData drawGPSBaseData, ref bool isWestLongitude, ref bool isSsouthLatitude)
        {
            long centerX = (long)gr.VisibleClipBounds.Width / 2;
            long centerY = (long)gr.VisibleClipBounds.Height / 2;
            long previousX = 0L;
            long previousY = 0L;
            long currentX = 0L;
            long currentY = 0L;
            int pathCount = 0;
            for(int i = 0;i < causeData.Count;i++)
            {
                string[] fields = (string[])causeData[i];
                if(fields[0].Equals("PATH"))
                {
                    pathCount++;
                    previousX = 0L;
                    previousY = 0L;
                    continue;
                }
                double longitude = double.Parse(fields[0]);
                double latitude = double.Parse(fields[1]);
                // Metres per arc-second of longitude at this latitude: half the equatorial
                // circumference divided by the 648000 arc-seconds in 180 degrees, times
                // cos(latitude), taken before a southern latitude is folded. At the equator this
                // is about 30.9, the fixed latitude factor. Dividing both by 31 keeps the
                // east-west and north-south pixel sizes proportional.
                double longitudeFactor = Math.Abs(20037077.9445957 * Math.Cos(latitude / 180.0 * Math.PI) / 648000.0);
                if(longitude < 0.0)
                {
                    // This folds a negative value to 180 plus itself, so -0.5 becomes 179.5, the
                    // same folding getDrawBaseData applies.
                    longitude = 180.0 - longitude * -1.0;
                    isWestLongitude = true;
                }
                if(latitude < 0.0)
                {
                    latitude = 90.0 - latitude * -1.0;
                    isSsouthLatitude = true;
                }
                double latitudeFactor = 30.9;
                // The first negation and the later `*= -1` cancel, so x grows eastwards. y is
                // negated once, so north is up on screen.
                currentX = (long)((longitude * 1000000.0 - drawGPSBaseData.aveX) * -1.0 * (longitudeFactor / 31.0));
                currentY = (long)((latitude * 1000000.0 - drawGPSBaseData.aveY) * (latitudeFactor / 31.0));
                currentY *= -1;
                currentX *= -1;
                // An offset of exactly (0,0) is read as "no previous point", so no line is drawn
                // after a PATH row or after a point that lies exactly on the centre.
                if(previousX != 0L || previousY != 0L)
                {
                    gr.DrawLine(pen, centerX + previousX / drawGPSBaseData.scale, centerY + previousY / drawGPSBaseData.scale, centerX + currentX / drawGPSBaseData.scale, centerY + currentY / drawGPSBaseData.scale);
                }
                previousX = currentX;
                previousY = currentY;
            }
        }

        /// <summary>
        /// Draws the track from NMEA rows through GetBitMapPosition. It returns a copy of each
        /// non-PATH row widened to 17 fields, with that row's pixel X and Y as text in fields 13
        /// and 14. PATH rows are left out of the result, and they break the line as in DrawCause.
        /// </summary>
        public static ArrayList DrawGps(ArrayList causeData, Graphics gr, Pen pen, DrawGPSBaseData drawGPSBaseData)
        {
            long previousX = 0L;
            long previousY = 0L;
            int pathCount = 0;
            ArrayList result = new ArrayList();
            for(int i = 0;i < causeData.Count;i++)
            {
                string[] fields = (string[])causeData[i];
                string[] extendedFields = new string[17];
                // Array.Copy throws if a row has more than 17 fields.
                Array.Copy(fields, extendedFields, fields.Length);
                if(fields[0].Equals("PATH"))
                {
                    pathCount++;
                    previousX = 0L;
                    previousY = 0L;
                    continue;
                }
                Point point = GetBitMapPosition(drawGPSBaseData, new Point((int)gr.VisibleClipBounds.Width, (int)gr.VisibleClipBounds.Height), fields, analyseNmea: true);
                if(previousX != 0L || previousY != 0L)
                {
                    gr.DrawLine(pen, previousX, previousY, point.X, point.Y);
                }
                extendedFields[13] = point.X.ToString();
                extendedFields[14] = point.Y.ToString();
                result.Add(extendedFields);
                previousX = point.X;
                previousY = point.Y;
            }
            return result;
        }

        /// <summary>
        /// Draws the graph box, vertical distance lines with optional "km" labels, speed labels on
        /// the left and horizontal speed lines. The box height leaves room for one line of text
        /// under it.
        /// </summary>
        public static void DrawGraphFrame(Graphics gr, Pen pen1, Pen pen2, Pen pen3, Font font, Brush brush, RectangleF rect, float lapDistance, float fontSize, float maxSpeed)
        {
            int offsetX = 0;
            int offsetY = 0;
            int frameHeight = (int)(rect.Size.Height - 1f - 2f - fontSize) - offsetY;
            gr.DrawRectangle(pen1, new Rectangle(1 + offsetX, offsetY + 1, (int)rect.Size.Width - offsetX - 2, frameHeight));
            // The width is split into lapDistance·2 steps, so each grid line is half a unit
            // further along. For example, width 402 and lapDistance 3 give a step of 400/6 ≈ 66.7
            // and 6 steps. That draws lines i = 1..5, labelled 0.5km to 2.5km.
            float gridStep = (rect.Size.Width - offsetX - 2f) / (lapDistance * 2f);
            int gridCount = (int)((rect.Size.Width - offsetX - 2f) / gridStep);
            float distanceLabel = 1f;
            for(int i = 1;i < gridCount;i++)
            {
                float lineX = i * gridStep + offsetX;
                gr.DrawLine(pen1, lineX, offsetY, lineX, frameHeight + offsetY);
                if(GPSCommon.getGraphDistanceString())
                {
                    int labelX = (int)(lineX - fontSize);
                    // A bold font is drawn four times at ±1 pixel offsets, which thickens the
                    // text; the same is done for the speed labels below.
                    if(font.Style == FontStyle.Bold)
                    {
                        gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                        gr.DrawString(distanceLabel * 0.5 + "km", font, brush, new Point(labelX - 1, frameHeight + 1 + offsetY));
                        gr.DrawString(distanceLabel * 0.5 + "km", font, brush, new Point(labelX + 1, frameHeight + 1 + offsetY));
                        gr.DrawString(distanceLabel * 0.5 + "km", font, brush, new Point(labelX - 1, frameHeight + 3 + offsetY));
                        gr.DrawString(distanceLabel * 0.5 + "km", font, brush, new Point(labelX + 1, frameHeight + 3 + offsetY));
                    }
                    else
                    {
                        gr.DrawString(distanceLabel * 0.5 + "km", font, brush, new Point(labelX, frameHeight + 2 + offsetY));
                    }
                    distanceLabel += 1f;
                }
            }
            if(font.Style == FontStyle.Bold)
            {
                gr.DrawString(maxSpeed.ToString(), font, brush, new Point(0, 0));
                gr.DrawString("km/h", font, brush, new Point(0, (int)fontSize - 1));
                gr.DrawString("0km/h", font, brush, new Point(0, frameHeight + 1 - (int)fontSize + offsetY));
                gr.DrawString(maxSpeed.ToString(), font, brush, new Point(2, 0));
                gr.DrawString("km/h", font, brush, new Point(2, (int)fontSize - 1));
                gr.DrawString("0km/h", font, brush, new Point(2, frameHeight + 1 - (int)fontSize + offsetY));
                gr.DrawString(maxSpeed.ToString(), font, brush, new Point(0, 2));
                gr.DrawString("km/h", font, brush, new Point(0, (int)fontSize + 1));
                gr.DrawString("0km/h", font, brush, new Point(0, frameHeight + 3 - (int)fontSize + offsetY));
                gr.DrawString(maxSpeed.ToString(), font, brush, new Point(2, 2));
                gr.DrawString("km/h", font, brush, new Point(2, (int)fontSize + 1));
                gr.DrawString("0km/h", font, brush, new Point(2, frameHeight + 3 - (int)fontSize + offsetY));
            }
            else
            {
                gr.DrawString(maxSpeed.ToString(), font, brush, new Point(1, 1));
                gr.DrawString("km/h", font, brush, new Point(1, (int)fontSize));
                gr.DrawString("0km/h", font, brush, new Point(1, frameHeight + 2 - (int)fontSize + offsetY));
            }
            // One horizontal line per 20 km/h of maxSpeed, starting at the top edge (j = 0). The y
            // values use integer division, so maxSpeed 100 and frameHeight 100 give lines at 0,
            // 20, 40, 60 and 80. A maxSpeed under 20 draws none.
            int speedLineCount = (int)(maxSpeed / 20f);
            for(int j = 0;j < speedLineCount;j++)
            {
                float lineY = j * frameHeight / speedLineCount;
                gr.DrawLine(pen1, 1 + offsetX, lineY + offsetY, rect.Size.Width - 2f, lineY + offsetY);
            }
        }

        /// <summary>
        /// Groups consecutive rows by the lap number in field 15 into double[4] records {lap, point
        /// count, index of the first row, sum of speeds in km/h}. Field 7 is multiplied by 1.852.
        /// If the lap number returns to an earlier value later on, a second record is made for it.
        /// An empty or null input list returns an empty list.
        /// </summary>
        public static ArrayList AnalyzeLapList(ArrayList gpsTargetList, ArrayList lapDataList)
        {
            ArrayList result = new ArrayList();
            if(gpsTargetList == null || gpsTargetList.Count == 0)
            {
                return result;
            }
            if(lapDataList == null || lapDataList.Count == 0)
            {
                return result;
            }
            int pointCount = 0;
            // -2 marks "no lap yet", so the first row opens a record without closing one.
            int currentLap = -2;
            double speedSum = 0.0;
            if(result.Count == 0)
            {
                double[] lapInfo = null;
                for(int i = 0;i < gpsTargetList.Count;i++)
                {
                    string[] fields = (string[])gpsTargetList[i];
                    int lap = short.Parse(fields[15]);
                    double speed = double.Parse(fields[7]) * 1.852;
                    // When the lap number changes, the open record is completed and added, and a
                    // new one starts at this row.
                    if(currentLap != lap)
                    {
                        if(currentLap != -2 || i - 1 == gpsTargetList.Count)
                        {
                            lapInfo[1] = pointCount;
                            lapInfo[3] = speedSum;
                            result.Add(lapInfo);
                        }
                        lapInfo = new double[4];
                        lapInfo[0] = lap;
                        lapInfo[2] = i;
                        currentLap = lap;
                        pointCount = 1;
                        speedSum = speed;
                        continue;
                    }
                    pointCount++;
                    speedSum += speed;
                    if(lap >= 0 && lap < lapDataList.Count)
                    {
                        string[] lapData = (string[])lapDataList[lap];
                        try
                        {
                            // If field 10 of the lap entry is not an integer, the length limit
                            // below is not applied to this row.
                            int.Parse(lapData[10]);
                        }
                        catch(Exception)
                        {
                            continue;
                        }
                        // Once a lap has more points than its recorded end-minus-start index
                        // range, the scan jumps to the first point of the next lap, so the extra
                        // points are left out of the count and the sum. The step back lets the
                        // loop's own step land on that first point.
                        if(pointCount > int.Parse(lapData[10]) - int.Parse(lapData[9]))
                        {
                            for(; i < gpsTargetList.Count && short.Parse(((string[])gpsTargetList[i])[15]) == lap; i++)
                            {
                            }
                            i--;
                        }
                    }
                }
                lapInfo[1] = pointCount;
                lapInfo[3] = speedSum;
                result.Add(lapInfo);
            }
            return result;
        }

        /// <summary>
        /// Plots the speed of one lap as a polyline, using the first AnalyzeLapList record whose
        /// lap matches. Nothing is drawn if there is no such record or if lapDistanceArr has no
        /// entry for the lap.
        /// </summary>
        public static void DrawGraph(ArrayList gpsTargetList, ArrayList lapListInfo, int lap, Graphics gr, Pen pen, RectangleF rect, int boxHeight, float maxDistance, float[] lapDistanceArr, float fontSize, float maxSpeed)
        {
            int offsetX = 0;
            int offsetY = 0;
            int pointCount = 0;
            int startIndex = 0;
            double speedSum = 0.0;
            for(int i = 0;i < lapListInfo.Count;i++)
            {
                double[] info = (double[])lapListInfo[i];
                if(info[0] == lap)
                {
                    pointCount = (int)info[1];
                    startIndex = (int)info[2];
                    speedSum = info[3];
                    break;
                }
            }
            if(pointCount == 0 || lapDistanceArr.Length <= lap)
            {
                return;
            }
            float lapDistance = lapDistanceArr[lap];
            double speed = double.Parse(((string[])gpsTargetList[startIndex])[7]) * 1.852;
            // Speed 0 maps to boxHeight and maxSpeed to 0, so faster is higher. For example,
            // boxHeight 100, maxSpeed 200 and speed 50 give y = 75.
            int previousY = (int)(boxHeight - speed / maxSpeed * boxHeight) + offsetY;
            int previousX = offsetX;
            double speedTotal = 0.0;
            for(int j = 1;j < pointCount;j++)
            {
                string[] fields = (string[])gpsTargetList[startIndex + j];
                // Drawing stops at the first row that belongs to another lap, even if pointCount
                // has not been reached.
                if(int.Parse(fields[15]) != lap)
                {
                    break;
                }
                double currentSpeed = double.Parse(fields[7]) * 1.852;
                int currentY = (int)(boxHeight - currentSpeed / maxSpeed * boxHeight) + offsetY;
                speedTotal += currentSpeed;
                // x is the running speed total as a share of the lap's speed sum. That share is
                // stretched over lapDistance/maxDistance of the width, so the longest lap can
                // reach the full width. The first row's speed is in speedSum but not in
                // speedTotal.
                int currentX = (int)((rect.Size.Width - offsetX) * (lapDistance / maxDistance) / speedSum * speedTotal) + offsetX;
                gr.DrawLine(pen, new Point(previousX, previousY), new Point(currentX, currentY));
                previousY = currentY;
                previousX = currentX;
            }
        }

        /// <summary>
        /// Converts one row to a pixel on a surface of size TargetPoint, with the same centre,
        /// scale and latitude-dependent east-west factor as the other drawing methods. NMEA rows
        /// use field 3 for latitude, 4 for N/S, 5 for longitude and 6 for E/W. Otherwise fields 3
        /// and 5 are read as decimal degrees and no folding is done.
        /// </summary>
        public static Point GetBitMapPosition(DrawGPSBaseData drawGPSBaseData, Point TargetPoint, string[] points, bool analyseNmea)
        {
            Point result = default;
            if(analyseNmea)
            {
                string[] longitudeParts = points[5].Split('.');
                string[] latitudeParts = points[3].Split('.');
                double longitudeDegrees = double.Parse(longitudeParts[0].Substring(0, longitudeParts[0].Length - 2));
                double longitudeMinutes = double.Parse(longitudeParts[0].Substring(longitudeParts[0].Length - 2)) / 60.0;
                double longitudeFraction = double.Parse(longitudeParts[1]) * 1E-06 / 60.0;
                double latitudeDegrees = double.Parse(latitudeParts[0].Substring(0, latitudeParts[0].Length - 2));
                double latitudeMinutes = double.Parse(latitudeParts[0].Substring(latitudeParts[0].Length - 2)) / 60.0;
                double latitudeFraction = double.Parse(latitudeParts[1]) * 1E-06 / 60.0;
                double longitude = longitudeDegrees + longitudeMinutes + longitudeFraction;
                double latitude = latitudeDegrees + latitudeMinutes + latitudeFraction;
                // The east-west scale takes the cosine of the latitude before it is folded.
                double longitudeFactor = Math.Abs(20037077.9445957 * Math.Cos(latitude / 180.0 * Math.PI) / 648000.0);
                if(points[4] == "S")
                {
                    latitude = 90.0 - latitude;
                }
                if(points[6] == "W")
                {
                    longitude = 180.0 - longitude;
                }
                double latitudeFactor = 30.9;
                // The longitude factor divided by 31 is about 0.997 at the equator and about 0.499
                // at 60 degrees, so east-west distances shrink with latitude.
                result.X = (int)((long)(TargetPoint.X / 2) + ((long)(longitude * 1000000.0) - drawGPSBaseData.aveX) / drawGPSBaseData.scale * (longitudeFactor / 31.0));
                result.Y = (int)((long)(TargetPoint.Y / 2) + ((long)(latitude * 1000000.0) - drawGPSBaseData.aveY) * -1L / drawGPSBaseData.scale * (latitudeFactor / 31.0));
            }
            else
            {
                double latitude = double.Parse(points[3]);
                double latitudeFactor = 30.9;
                double longitudeFactor = Math.Abs(20037077.9445957 * Math.Cos(latitude / 180.0 * Math.PI) / 648000.0);
                result.X = (int)(TargetPoint.X / 2 + (double.Parse(points[5]) * 1000000.0 - drawGPSBaseData.aveX) / drawGPSBaseData.scale * (longitudeFactor / 31.0));
                // As in the NMEA branch, east is to the right and north is up.
                result.Y = (int)(TargetPoint.Y / 2 + (double.Parse(points[3]) * 1000000.0 - drawGPSBaseData.aveY) * -1.0 / drawGPSBaseData.scale * (latitudeFactor / 31.0));
            }
            return result;
        }

        /// <summary>
        /// Inverts the y and x formulas of GetBitMapPosition, returning degrees with the x-derived
        /// value first and the y-derived value second. 0.996774193548387 is 30.9/31, the fixed
        /// latitude factor.
        /// </summary>
        public static DPoint GetLongitudePosition(DrawGPSBaseData drawGPSBaseData, Point targetSize, Point position, double areaRate)
        {
            double latitude = ((targetSize.Y / 2 - position.Y) / 0.996774193548387 * drawGPSBaseData.scale + drawGPSBaseData.aveY) / 1000000.0;
            // The latitude for the cosine is not taken from the inverted y. It is interpolated
            // linearly between minY and maxY by position.Y / targetSize.Y, then stretched by
            // areaRate.
            double longitude = ((double)position.Y / targetSize.Y * (drawGPSBaseData.maxY - drawGPSBaseData.minY) * areaRate + drawGPSBaseData.minY) / 1000000.0;
            // A southern latitude is unfolded for the cosine, as GetBitMapPosition takes it.
            if(drawGPSBaseData.isSouthLatitude)
            {
                longitude = 90.0 - longitude;
            }
            double longitudeFactor = Math.Abs(20037077.9445957 * Math.Cos(longitude / 180.0 * Math.PI) / 648000.0);
            return new DPoint((((targetSize.X / 2 - position.X) * -1.0 / (longitudeFactor / 31.0) * drawGPSBaseData.scale + drawGPSBaseData.aveX) / 1000000.0), latitude);
        }

        /// <summary>
        /// Starting the minimums at long.MaxValue and the maximums at 0 lets the first point set
        /// both in getDrawBaseData; scale 1 is kept if every point is the same.
        /// </summary>
        public static DrawGPSBaseData drawBaseData_Initialize()
        {
            return new DrawGPSBaseData
            {
                minX = long.MaxValue,
                maxX = 0L,
                minY = long.MaxValue,
                maxY = 0L,
                midX = 0f,
                midY = 0f,
                scale = 1f,
                scaleX = 1f,
                scaleY = 1f,
                workX = 0L,
                workY = 0L,
                aveX = 0L,
                aveY = 0L
            };
        }

        /// <summary>
        /// Tests whether two segments meet by solving for the fraction along each segment where
        /// their lines cross. The result is true only when both fractions are in [0, 1], ends
        /// included. For parallel or collinear segments the denominator is 0, the fractions become
        /// infinite or NaN, and every comparison fails, so the result is false.
        /// </summary>
        public static bool isLineCrossCheck(DPoint BaseStart, DPoint BaseEnd, DPoint TargetStart, DPoint TargetEnd)
        {
            bool result = false;
            double baseX = BaseStart.X;
            double baseY = BaseStart.Y;
            double baseDeltaX = BaseEnd.X - baseX;
            double baseDeltaY = BaseEnd.Y - baseY;
            double targetX = TargetStart.X;
            double targetY = TargetStart.Y;
            double targetDeltaX = TargetEnd.X - targetX;
            double targetDeltaY = TargetEnd.Y - targetY;
            double denominator = targetDeltaX * baseDeltaY - baseDeltaX * targetDeltaY;
            double offsetX = targetX - baseX;
            double offsetY = targetY - baseY;
            double baseRatio = (targetDeltaX * offsetY - targetDeltaY * offsetX) / denominator;
            double targetRatio = (baseDeltaX * offsetY - baseDeltaY * offsetX) / denominator;
            if(baseRatio >= 0.0 && baseRatio <= 1.0 && targetRatio >= 0.0 && targetRatio <= 1.0)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Draws one kind of marker over an NMEA trajectory, chosen by comparing mode with the
        /// CONS_..._DECOEMODE strings. Unknown modes draw nothing. The start and end modes read the
        /// first and last element, so the list must not be empty.
        /// </summary>
        public static void drawGPSDecorPoint(DrawGPSBaseData pDrawGPSBaseData, Graphics gr, ArrayList gpsTrajectory, string mode)
        {
            if(mode.Equals(CONS_GPSTRAJECTORY_GPSPOINT_DECOEMODE_START))
            {
                string[] points = (string[])gpsTrajectory[0];
                Point bitMapPosition = GetBitMapPosition(pDrawGPSBaseData, new Point((int)gr.VisibleClipBounds.Width, (int)gr.VisibleClipBounds.Height), points, analyseNmea: true);
                SolidBrush brush = new SolidBrush(Color.Blue);
                gr.FillEllipse(brush, bitMapPosition.X - 3, bitMapPosition.Y - 3, CONS_GPSTRAJECTORY_STARTEND_POINT_SIZE, CONS_GPSTRAJECTORY_STARTEND_POINT_SIZE);
                brush.Dispose();
            }
            if(mode.Equals(CONS_GPSTRAJECTORY_GPSPOINT_DECOEMODE_END))
            {
                string[] points = (string[])gpsTrajectory[gpsTrajectory.Count - 1];
                Point bitMapPosition = GetBitMapPosition(pDrawGPSBaseData, new Point((int)gr.VisibleClipBounds.Width, (int)gr.VisibleClipBounds.Height), points, analyseNmea: true);
                SolidBrush brush = new SolidBrush(Color.Green);
                gr.FillEllipse(brush, bitMapPosition.X - 3, bitMapPosition.Y - 3, CONS_GPSTRAJECTORY_STARTEND_POINT_SIZE, CONS_GPSTRAJECTORY_STARTEND_POINT_SIZE);
                brush.Dispose();
            }
            if(mode.Equals(CONS_GPSTRAJECTORY_GPSPOINT_DECOEMODE_STOP))
            {
                for(int i = 0;i < gpsTrajectory.Count; i++)
                {
                    string[] fields = (string[])gpsTrajectory[i];
                    // Only a speed field that parses to exactly 0 counts as a stop; each stop gets
                    // a grey ring with a 4-pixel light grey centre inset by 1.
                    if(double.Parse(fields[7]) == 0.0)
                    {
                        Point bitMapPosition = GetBitMapPosition(pDrawGPSBaseData, new Point((int)gr.VisibleClipBounds.Width, (int)gr.VisibleClipBounds.Height), fields, analyseNmea: true);
                        gr.DrawEllipse(Pens.Gray, bitMapPosition.X - 3, bitMapPosition.Y - 3, CONS_GPSTRAJECTORY_STOP_POINT_SIZE, CONS_GPSTRAJECTORY_STOP_POINT_SIZE);
                        SolidBrush brush = new SolidBrush(Color.LightGray);
                        gr.FillEllipse(brush, bitMapPosition.X - 3 + 1, bitMapPosition.Y - 3 + 1, 4, 4);
                        brush.Dispose();
                    }
                }
            }
            if(!mode.Equals(CONS_GPSTRAJECTORY_GPSPOINT_DECOEMODE_LOWSPEED))
            {
                return;
            }
            Point previousPoint = default;
            Point currentPoint = default;
            previousPoint.X = 0;
            previousPoint.Y = 0;
            for(int j = 0;j < gpsTrajectory.Count; j++)
            {
                string[] fields = (string[])gpsTrajectory[j];
                currentPoint = GetBitMapPosition(pDrawGPSBaseData, new Point((int)gr.VisibleClipBounds.Width, (int)gr.VisibleClipBounds.Height), fields, analyseNmea: true);
                // A segment is drawn from the previous point to this one only when the previous
                // point was at or below the low-speed limit. The current point's own speed does
                // not matter. A previous point with either coordinate at 0 is treated as unset.
                if(previousPoint.X != 0 && previousPoint.Y != 0)
                {
                    Pen pen = new Pen(Color.Blue, 1f);
                    gr.DrawLine(pen, previousPoint.X, previousPoint.Y, currentPoint.X, currentPoint.Y);
                    pen.Dispose();
                }
                if(double.Parse(fields[7]) <= CONS_GPSTRAJECTORY_LOWSPEED_TMP)
                {
                    previousPoint.X = currentPoint.X;
                    previousPoint.Y = currentPoint.Y;
                }
                else
                {
                    previousPoint.X = 0;
                    previousPoint.Y = 0;
                }
            }
        }
    }
}
