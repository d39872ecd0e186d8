/*
 * Tests for GPSReadData on NMEA logs from TrackMaker.nmeaRows, at five rows a second. They cover
 * gap filling, leading rows without a fix, rate detection for each log, heading smoothing and
 * files without GPS rows. The file also builds a minimal MP4 in memory to check
 * readNmeaDataFromMP4. It has an ftyp box, an mdat holding the NMEA samples, and a moov whose one
 * track has a handler name and stsz and stco tables pointing into mdat. The mdat is written with
 * both a 32-bit and a 64-bit size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GPSLoggerVideoLink3.Common;
using GPSLoggerVideoLink3.Data;
using Xunit;

namespace GPSLoggerVideoLink3.Tests
{
    public class ReadDataTests
    {
        [Fact]
        public void readNmeaData_fillsMissingSecondsInTimeOrderWithCopiesOfTheLastRow()
        {
            Directory.CreateDirectory(GPSPath.temporaryDirPath);
            List<string> log = TrackMaker.nmeaRows(10, 0);
            // Seconds 3, 4 and 5 are missing, and so are the last two rows of second 7.
            log.RemoveRange(15, 15);
            log.RemoveRange(23, 2);
            string path = Path.Combine(TrackMaker.newFolder(), "gap.txt");
            File.WriteAllLines(path, log);
            ProjectData prj = new ProjectData();

            // true reads the file as log 1, which sets gpsRate.
            ArrayList rows = GPSReadData.readNmeaData(path, prj, true);

            Assert.Equal(5, prj.gpsRate);
            // After filling, 10 s at 5 Hz gives 50 rows.
            Assert.Equal(50, rows.Count);
            DateTime start = TimeZoneInfo.ConvertTimeFromUtc(new DateTime(2026, 12, 13, 12, 0, 0), TimeZoneInfo.Local);
            for (int i = 0; i < rows.Count; i++)
            {
                // Times come out in local time at 200 ms steps, in the second field of each row.
                Assert.Equal(start.AddMilliseconds(200 * i).ToString("HHmmss.fff"), ((string[])rows[i])[1]);
            }
            // Each filled row for seconds 3 to 5 copies the latitude and longitude of row 14, the
            // last real row before the gap.
            string[] lastBefore = (string[])rows[14];
            for (int i = 15; i < 30; i++)
            {
                Assert.Equal(lastBefore[3], ((string[])rows[i])[3]);
                Assert.Equal(lastBefore[5], ((string[])rows[i])[5]);
            }
            Assert.NotEqual(lastBefore[5], ((string[])rows[30])[5]);
            // Rows 38 and 39 are copies of row 37.
            Assert.Equal(((string[])rows[37])[5], ((string[])rows[38])[5]);
            Assert.Equal(((string[])rows[37])[5], ((string[])rows[39])[5]);
        }

        [Fact]
        public void readNmeaData_rowsBeforeTheFirstFix_areLeftOut()
        {
            Directory.CreateDirectory(GPSPath.temporaryDirPath);
            // The first row has status V and no position.
            List<string> log = new List<string> { "$GPRMC,,V,,,,,,,,,,N" };
            // One second without a fix, then the fix three seconds later.
            log.AddRange(TrackMaker.nmeaRows(1, 0).ConvertAll(noFix));
            // Rows 15 to 34 of a 7 s log are seconds 3 to 6, so there is a 2 s gap after the
            // no-fix second.
            log.AddRange(TrackMaker.nmeaRows(7, 0).GetRange(15, 20));
            string path = Path.Combine(TrackMaker.newFolder(), "nofix.txt");
            File.WriteAllLines(path, log);

            ArrayList rows = GPSReadData.readNmeaData(path, new ProjectData(), true);

            // The no-fix rows and the gap before the first fix are not filled: the output starts
            // at second 3.
            Assert.Equal(20, rows.Count);
            DateTime start = TimeZoneInfo.ConvertTimeFromUtc(new DateTime(2026, 12, 13, 12, 0, 3), TimeZoneInfo.Local);
            Assert.Equal(start.ToString("HHmmss.fff"), ((string[])rows[0])[1]);
        }

        private static string noFix(string row)
        {
            // Turns each row's status from A to V.
            return row.Replace(",A,", ",V,");
        }

        [Fact]
        public void readNmeaData_secondLog_isCheckedAtItsOwnRate()
        {
            // A 10 Hz log with hundredths in its times, read as log 2 after a 5 Hz log 1.
            List<string> log = TrackMaker.nmeaRows(8, 0);
            for (int i = 0; i < log.Count; i++)
            {
                string[] fields = log[i].Split(',');
                // The time field is rewritten at 100 ms steps with two decimals, so 40 rows cover
                // 4 s.
                fields[1] = new DateTime(2026, 12, 13, 12, 0, 0).AddMilliseconds(100 * i).ToString("HHmmss.ff");
                log[i] = string.Join(",", fields);
            }
            string path = Path.Combine(TrackMaker.newFolder(), "ten.txt");
            File.WriteAllLines(path, log);
            ProjectData prj = new ProjectData();
            prj.gpsRate = 5;

            ArrayList rows = GPSReadData.readNmeaData(path, prj, false);

            Assert.Equal(40, rows.Count);
            // The rate comes from this log's own time gaps, 10 Hz, not from log 1's 5 Hz.
            Assert.Equal(10, prj.gpsRate2);
        }

        [Fact]
        public void readNmeaData_smoothedHeadingsAcrossNorthStayNearNorth()
        {
            // The made-up track is driven anticlockwise; at its east side (angle 0) it heads north.
            ArrayList rows = GPSReadData.readNmeaData(TrackMaker.writeLog(TrackMaker.newFolder(), "north.txt", 3, -0.25), new ProjectData(), true);

            for (int i = 1; i < rows.Count; i++)
            {
                double heading = double.Parse(((string[])rows[i])[8]);
                // Headings must stay within 25 degrees of north. A plain average of 359 and 1
                // would give 180, far outside that range.
                Assert.True(heading < 25 || heading > 335, "row " + i + ": " + heading);
            }
        }

        [Fact]
        public void readNmeaData_withSourceName_keepsRowsAndTakesTheRateFromTheCommonGap()
        {
            string folder = TrackMaker.newFolder();
            string path = Path.Combine(folder, "b.txt");
            File.WriteAllLines(path, TrackMaker.nmeaRows(4, 0, true));
            ProjectData prj = new ProjectData();

            // This overload stores the given source name at index 16 of the rows, as row 0 shows.
            ArrayList rows = GPSReadData.readNmeaData(path, "source.nmea", prj, false);

            Assert.Equal(20, rows.Count);
            Assert.Equal(5, prj.gpsRate2);
            Assert.Equal("source.nmea", ((string[])rows[0])[16]);
        }

        [Fact]
        public void readNmeaData_fileWithoutGpsRows_givesNoRows()
        {
            string path = Path.Combine(TrackMaker.newFolder(), "empty.txt");
            File.WriteAllText(path, "no gps here\nsecond line\n");

            Assert.Empty(GPSReadData.readNmeaData(path, new ProjectData(), true));
        }

        /// <summary>
        /// An MP4 whose GPS track (handler "DYI GPS") holds one NMEA row a sample.
        /// </summary>
        private static string writeMp4(string folder, string[] samples, bool largeMdat = false)
        {
            MemoryStream file = new MemoryStream();
            writeBox(file, "ftyp", new byte[] { (byte)'i', (byte)'s', (byte)'o', (byte)'m', 0, 0, 2, 0 });
            // The samples start after mdat's header: 8 bytes, or 16 when the size is written as 64
            // bits. The chunk offsets are counted from there.
            long mdatStart = file.Length + (largeMdat ? 16 : 8);
            MemoryStream mdat = new MemoryStream();
            foreach (string sample in samples)
            {
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(sample);
                mdat.Write(bytes, 0, bytes.Length);
            }
            if (largeMdat)
            {
                // Size 1: the size follows as 64 bits.
                writeInt(file, 1);
                file.Write(System.Text.Encoding.ASCII.GetBytes("mdat"), 0, 4);
                // High word 0, low word the box length including its 16-byte header.
                writeInt(file, 0);
                writeInt(file, (int)mdat.Length + 16);
                mdat.WriteTo(file);
                // A free box follows, so moov does not come straight after mdat.
                writeBox(file, "free", System.Text.Encoding.ASCII.GetBytes("padding padding "));
            }
            else
            {
                writeBox(file, "mdat", mdat.ToArray());
            }

            MemoryStream stsz = new MemoryStream();
            // stsz: version and flags 0, a common sample size of 0 so that the sizes are listed
            // one by one, then the sample count.
            writeInt(stsz, 0);
            writeInt(stsz, 0);
            writeInt(stsz, samples.Length);
            MemoryStream stco = new MemoryStream();
            // stco: version and flags 0, then the entry count.
            writeInt(stco, 0);
            writeInt(stco, samples.Length);
            long offset = mdatStart;
            foreach (string sample in samples)
            {
                writeInt(stsz, sample.Length);
                // Each sample is its own chunk, at the running file offset.
                writeInt(stco, (int)offset);
                offset += sample.Length;
            }
            MemoryStream hdlr = new MemoryStream();
            // The 24 zero bytes cover the version and flags, pre-defined, handler type and
            // reserved fields. The name follows with a length byte of 7.
            hdlr.Write(new byte[24], 0, 24);
            hdlr.WriteByte(7);
            hdlr.Write(System.Text.Encoding.ASCII.GetBytes("DYI GPS"), 0, 7);
            // Nesting: moov, trak, mdia, then hdlr and minf, with stbl holding stsz and stco
            // inside minf.
            byte[] stbl = concat(box("stsz", stsz.ToArray()), box("stco", stco.ToArray()));
            byte[] mdia = concat(box("hdlr", hdlr.ToArray()), box("minf", box("stbl", stbl)));
            writeBox(file, "moov", box("trak", box("mdia", mdia)));

            string path = Path.Combine(folder, "gps.MP4");
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        private static byte[] box(string type, byte[] body)
        {
            MemoryStream stream = new MemoryStream();
            writeBox(stream, type, body);
            return stream.ToArray();
        }

        private static void writeBox(Stream stream, string type, byte[] body)
        {
            // The box size includes its own 8-byte header.
            writeInt(stream, body.Length + 8);
            stream.Write(System.Text.Encoding.ASCII.GetBytes(type), 0, 4);
            stream.Write(body, 0, body.Length);
        }

        private static void writeInt(Stream stream, int value)
        {
            // Writes big-endian, as MP4 box fields are.
            stream.Write(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }

        private static byte[] concat(byte[] a, byte[] b)
        {
            byte[] result = new byte[a.Length + b.Length];
            a.CopyTo(result, 0);
            b.CopyTo(result, a.Length);
            return result;
        }

        [Fact]
        public void readNmeaDataFromMP4_extractsTheGpsTrackSamples()
        {
            Directory.CreateDirectory(GPSPath.temporaryDirPath);
            string[] samples = TrackMaker.nmeaRows(6, 0).ToArray();
            string mp4 = writeMp4(TrackMaker.newFolder(), samples);

            // The result is the path of a text file with one line per sample, in order.
            string text = GPSReadData.readNmeaDataFromMP4(mp4);
            Assert.Equal(samples, File.ReadAllLines(text));

            ProjectData prj = new ProjectData();
            // readNmeaData also takes the MP4 directly and reads its GPS track.
            ArrayList rows = GPSReadData.readNmeaData(mp4, prj, true);
            Assert.Equal(30, rows.Count);
            Assert.Equal(5, prj.gpsRate);

            string large = writeMp4(TrackMaker.newFolder(), samples, true);
            Assert.Equal(samples, File.ReadAllLines(GPSReadData.readNmeaDataFromMP4(large)));
        }

        [Fact]
        public void readNmeaDataFromMP4_fileWithoutGpsTrack_givesNoRows()
        {
            Directory.CreateDirectory(GPSPath.temporaryDirPath);
            string path = Path.Combine(TrackMaker.newFolder(), "video.MP4");
            // The file holds only an ftyp box and no moov, so no rows come back.
            File.WriteAllBytes(path, box("ftyp", new byte[8]));

            Assert.Empty(GPSReadData.readNmeaData(path, new ProjectData(), true));
        }

        [Fact]
        public void readCRS_pairsTwoLinesARecord()
        {
            string path = Path.Combine(TrackMaker.newFolder(), "course.crs");
            File.WriteAllText(path, "SP1\n139.0\n35.0\n139.1\n35.1\n");

            // The first line stands alone, and each following pair of lines forms one longitude,
            // latitude row, at indexes 1 and 2 here.
            ArrayList rows = GPSReadData.readCRS(path, 1);
            Assert.Equal(3, rows.Count);
            Assert.Equal(new[] { "139.0", "35.0" }, (string[])rows[1]);
            Assert.Equal(new[] { "139.1", "35.1" }, (string[])rows[2]);
        }
    }
}
