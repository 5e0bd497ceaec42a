/*
 * Reads GPX or KML files with LINQ to XML into a list of tracks, each a list of points, and a list
 * of waypoints, then draws them scaled to fit a double-buffered panel. LoadFile clears both lists
 * and fills them through readGpx or readKml, chosen by the file extension. It then sums the
 * haversine lengths of the segments into the info label and invalidates the panel. map_Paint reads
 * the same lists on every repaint, and UnloadFile empties them. Elements are matched by local name
 * only, so XML namespaces and prefixes make no difference.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// GPS files (.gpx, .kml): tracks as lines and waypoints with names, fitted into the area
    /// true to scale, plus length and extent.
    /// </summary>
    public class PreviewMapControl : PreviewControlBase
    {
        /// <summary>
        /// Coordinates in decimal degrees as read from the file. Name is filled for GPX points that
        /// have a name child and for single-point KML placemarks, but only waypoint names are
        /// drawn.
        /// </summary>
        private class GeoPoint
        {
            public double Lat;
            public double Lon;
            public string Name;
        }

        /// <summary>
        /// Each inner list is one GPX trkseg or rte, or one multi-point KML coordinates element.
        /// They are kept apart, so no line joins the end of one track to the start of the next.
        /// </summary>
        private readonly List<List<GeoPoint>> m_tracks = new List<List<GeoPoint>>();
        private readonly List<GeoPoint> m_waypoints = new List<GeoPoint>();
        private readonly Label m_info;
        private readonly Panel m_map;

        public PreviewMapControl()
        {
            m_info = new Label { Dock = DockStyle.Bottom, Height = 22, Padding = new Padding(4, 3, 4, 0), BackColor = SystemColors.Control };
            m_map = new DoubleBufferedPanel { Dock = DockStyle.Fill, BackColor = Color.FromArgb(236, 242, 230) };
            m_map.Paint += map_Paint;
            // The scale depends on the panel size, so every resize has to redraw the whole map.
            m_map.Resize += (s, e) => m_map.Invalidate();
            // WinForms docks controls in reverse order of addition, so the label added last takes
            // its bottom strip first and the Fill panel gets the rest.
            Controls.Add(m_map);
            Controls.Add(m_info);
        }

        /// <summary>
        /// DoubleBuffered draws each repaint off-screen first, so redrawing the whole map on resize
        /// does not flicker.
        /// </summary>
        private class DoubleBufferedPanel : Panel
        {
            public DoubleBufferedPanel()
            {
                DoubleBuffered = true;
            }
        }

        protected override void LoadFile(string fileName)
        {
            m_tracks.Clear();
            m_waypoints.Clear();
            // If the XML is malformed, Load throws after both lists were cleared, so the map stays
            // empty.
            XDocument doc = XDocument.Load(fileName);
            // Any extension other than .kml, including .gpx, goes to the GPX reader.
            if (fileName.EndsWith(".kml", StringComparison.OrdinalIgnoreCase))
                readKml(doc);
            else
                readGpx(doc);

            // Zip pairs each point with its successor, so a track of 3 points gives 2 segment
            // distances and a 1-point track gives 0. Waypoints add nothing to the length.
            double length = m_tracks.Sum(t => t.Zip(t.Skip(1), distance).Sum());
            // The length is in meters until divided here, so 12345.6 m shows as 12.35 km, with
            // digits in the current culture.
            m_info.Text = string.Format("{0} Strecke(n), {1} Punkt(e), {2} Wegpunkt(e), Länge {3:0.00} km",
                m_tracks.Count, m_tracks.Sum(t => t.Count), m_waypoints.Count, length / 1000.0);
            m_map.Invalidate();
        }

        protected override void UnloadFile()
        {
            m_tracks.Clear();
            m_waypoints.Clear();
            m_info.Text = string.Empty;
            m_map.Invalidate();
        }

        private void readGpx(XDocument doc)
        {
            // Every trkseg and every rte becomes its own track. Only their direct trkpt and rtept
            // children count, wherever the element sits in the document.
            foreach (XElement seg in doc.Descendants().Where(e => e.Name.LocalName == "trkseg" || e.Name.LocalName == "rte"))
                m_tracks.Add(seg.Elements().Where(e => e.Name.LocalName == "trkpt" || e.Name.LocalName == "rtept").Select(gpxPoint).ToList());
            foreach (XElement wpt in doc.Descendants().Where(e => e.Name.LocalName == "wpt"))
                m_waypoints.Add(gpxPoint(wpt));
        }

        /// <summary>
        /// lat and lon are attributes parsed with the invariant culture, so a decimal point is
        /// expected. A missing or non-numeric attribute makes double.Parse throw, which aborts the
        /// whole load.
        /// </summary>
        private static GeoPoint gpxPoint(XElement e)
        {
            XElement name = e.Elements().FirstOrDefault(n => n.Name.LocalName == "name");
            return new GeoPoint
            {
                Lat = double.Parse((string)e.Attribute("lat"), CultureInfo.InvariantCulture),
                Lon = double.Parse((string)e.Attribute("lon"), CultureInfo.InvariantCulture),
                Name = name != null ? name.Value : null
            };
        }

        private void readKml(XDocument doc)
        {
            foreach (XElement placemark in doc.Descendants().Where(e => e.Name.LocalName == "Placemark"))
            {
                // Only a direct name child of the Placemark counts. It is used only when a
                // coordinates element holds a single point.
                XElement name = placemark.Elements().FirstOrDefault(n => n.Name.LocalName == "name");
                // A placemark with several geometries has several coordinates elements, and each
                // one becomes its own waypoint or track.
                foreach (XElement coords in placemark.Descendants().Where(e => e.Name.LocalName == "coordinates"))
                {
                    // "lon,lat[,alt] lon,lat[,alt] ..."
                    List<GeoPoint> points = coords.Value.Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(p => p.Split(','))
                        .Where(p => p.Length >= 2)
                        .Select(p => new GeoPoint { Lon = double.Parse(p[0], CultureInfo.InvariantCulture), Lat = double.Parse(p[1], CultureInfo.InvariantCulture) })
                        .ToList();
                    // One point makes a named waypoint and two or more make an unnamed track. Zero
                    // points, from empty text or entries with fewer than two comma-separated
                    // fields, are dropped.
                    if (points.Count == 1)
                    {
                        points[0].Name = name != null ? name.Value : null;
                        m_waypoints.Add(points[0]);
                    }
                    else if (points.Count > 1)
                        m_tracks.Add(points);
                }
            }
        }

        /// <summary>Distance between two points in meters (haversine).</summary>
        private static double distance(GeoPoint a, GeoPoint b)
        {
            // Mean earth radius in meters. As a check, a 1° change in latitude gives 2·r·π/360 ≈
            // 111195 m.
            const double r = 6371000.0;
            double dLat = (b.Lat - a.Lat) * Math.PI / 180.0, dLon = (b.Lon - a.Lon) * Math.PI / 180.0;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(a.Lat * Math.PI / 180.0) * Math.Cos(b.Lat * Math.PI / 180.0) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // Rounding can push sqrt(h) slightly above 1 for near-antipodal points; the clamp
            // keeps Asin inside its domain.
            return 2 * r * Math.Asin(Math.Min(1.0, Math.Sqrt(h)));
        }

        private void map_Paint(object sender, PaintEventArgs e)
        {
            // Tracks and waypoints together set the bounding box, so the view fits everything
            // shown.
            List<GeoPoint> all = m_tracks.SelectMany(t => t).Concat(m_waypoints).ToList();
            if (all.Count == 0)
                return;
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            double minLat = all.Min(p => p.Lat), maxLat = all.Max(p => p.Lat), minLon = all.Min(p => p.Lon), maxLon = all.Max(p => p.Lon);
            // Longitudes are shortened by the cosine of the mean latitude so that the map is not distorted.
            double lonScale = Math.Cos((minLat + maxLat) / 2 * Math.PI / 180.0);
            // The 1e-6 floor stops a division by zero when all points share a latitude or
            // longitude, for example a single waypoint.
            double w = Math.Max((maxLon - minLon) * lonScale, 1e-6), h = Math.Max(maxLat - minLat, 1e-6);
            const int margin = 24;
            // The smaller of the two axis scales keeps the aspect true. Example: a 400×300 panel
            // leaves 352×252 inside the margins; a box of w = h = 0.01 gives min(35200, 25200) =
            // 25200 pixels per degree.
            double scale = Math.Min((m_map.Width - 2 * margin) / w, (m_map.Height - 2 * margin) / h);
            // Screen Y grows downward, so latitude is subtracted from the bottom edge to put north
            // at the top.
            Func<GeoPoint, PointF> toScreen = p => new PointF(
                (float)(margin + ((p.Lon - minLon) * lonScale) * scale),
                (float)(m_map.Height - margin - (p.Lat - minLat) * scale));

            using (Pen pen = new Pen(Color.Firebrick, 2f))
                foreach (List<GeoPoint> track in m_tracks)
                    if (track.Count > 1)
                        e.Graphics.DrawLines(pen, track.Select(toScreen).ToArray());
            foreach (GeoPoint p in m_waypoints)
            {
                PointF s = toScreen(p);
                // An 8-pixel circle centered on the point, with the name placed just to the right
                // of it.
                e.Graphics.FillEllipse(Brushes.RoyalBlue, s.X - 4, s.Y - 4, 8, 8);
                if (!string.IsNullOrEmpty(p.Name))
                    e.Graphics.DrawString(p.Name, Font, Brushes.Black, s.X + 6, s.Y - 6);
            }
            // The bounding box is printed at the top left with four decimals, using the invariant
            // culture whatever the UI culture.
            e.Graphics.DrawString(string.Format(CultureInfo.InvariantCulture, "{0:0.0000}° – {1:0.0000}° N, {2:0.0000}° – {3:0.0000}° O", minLat, maxLat, minLon, maxLon), Font, Brushes.DimGray, 4, 4);
        }
    }
}
