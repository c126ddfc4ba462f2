/*
 * Draws a ring chart directly onto a given Graphics, sized to its clip bounds. The constructor
 * paints an empty light gray ring. A Plot method then fills wedges for consecutive fractions of a
 * sector's floor area, labels each wedge with its percentage, covers the center again to keep the
 * ring shape, and flushes.
 */
using Chameleon.DataObjects;
using Chameleon.Extensions;
using Chameleon.Settings;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using System;

namespace Chameleon.UI.Components
{
    public class PieChart
    {
        private Graphics _graphics;

        private Rectangle _inner;
        private Rectangle _outer;

        private int _padding;
        private int _thickness;

        public PieChart(Graphics graphics, int padding = 10, int thickness = 60)
        {
            _graphics = graphics;

            _padding = padding;
            _thickness = thickness;

            // _outer is the clip bounds inset by the padding on every side, and _inner is inset
            // further by the thickness, so the ring is thickness wide. A 300x300 clip with the
            // defaults gives outer (10,10,280,280) and inner (70,70,160,160).
            _outer = new Rectangle(_padding, _padding, (int)_graphics.ClipBounds.Width - 2 * _padding, (int)_graphics.ClipBounds.Height - 2 * _padding);
            _inner = new Rectangle(_padding + _thickness, _padding + _thickness,
                (int)_graphics.ClipBounds.Width - 2 * (_thickness + _padding), (int)_graphics.ClipBounds.Height - 2 * (_thickness + _padding));

            Initialize();
        }


        public void PlotBuildingTypes(AreaCalculations sector)
        {
            double totalSectorArea = sector.SectorFloorArea;

            double residentialPercent = sector.SectorResidentialArea / totalSectorArea;
            double servicesPercent = sector.SectorServicesArea / totalSectorArea;
            double officesPercent = sector.SectorOfficesArea / totalSectorArea;

            // Slices are drawn only for a non-zero total. Each one starts where the previous
            // ended, so residential, services and offices follow each other clockwise from the
            // top.
            if (totalSectorArea != 0)
            {
                DrawSlice(0, residentialPercent, ChamiGraphics.Residential);
                DrawSlice(residentialPercent, servicesPercent, ChamiGraphics.Services);
                DrawSlice(residentialPercent + servicesPercent, officesPercent, ChamiGraphics.Offices);
            }

            DrawBoundaries();

            _graphics.Flush();
        }

        /// <summary>
        /// Each category's share of the sector floor area becomes one wedge in its layer's color.
        /// The wedges are laid end to end in the order of CategoryResults.
        /// </summary>
        public void PlotBuildingCategories(PerSectorResults sectorResults)
        {
            ChameleonLayersHandler handler = ChameleonPlugIn.Instance.ChameleonLayersHandler;

            double startAngle = 0;
            double sectorArea = sectorResults.SectorResult.SectorFloorArea;

            if (sectorArea != 0)
            {
                foreach (var categoryResult in sectorResults.CategoryResults)
                {
                    double lengthPercent = categoryResult.CategoryResult.SectorFloorArea / sectorArea;
                    Color color = handler.GetLayerColor(categoryResult.Category.LayerId).ToEto();

                    DrawSlice(startAngle, lengthPercent, color);

                    startAngle += lengthPercent;
                }
            }

            DrawBoundaries();

            _graphics.Flush();
        }

        private void DrawSlice(double startPercent, double lengthPercent, Color color)
        {
            // Zero-length slices are skipped, so no "0%" label is drawn.
            if(lengthPercent == 0) return;

            int fontSize = 9;

            // The fraction is turned into degrees and shifted by -90, so zero starts at the top.
            // For example, a start of 0.25 and a length of 0.5 give a start angle of 0 and a sweep
            // of 180.
            double startAngle = (startPercent * 360) - 90;
            double length = lengthPercent * 360;

            _graphics.FillPie(color, _outer, (float)startAngle, (float)length);

            // The label sits at the wedge's mid-angle, halfway through the ring. With an outer
            // height of 280 and a thickness of 60, that is 140 - 30 = 110 from the clip center,
            // then shifted left by 17 and up by the font size.
            double middleAngle = startAngle + length / 2;
            double radianAngle = middleAngle * (Math.PI / 180);
            double y = Math.Sin(radianAngle);
            double x = Math.Cos(radianAngle);

            double radius = (_outer.Size.Height / 2) - (_thickness / 2);
            PointF point = new PointF((float)(radius * x) - 17 + _graphics.ClipBounds.Width / 2, (float)(radius * y) - fontSize + _graphics.ClipBounds.Height / 2);

            using (var font = new Font(SystemFont.Default, fontSize))
            {
                _graphics.DrawText(font, ChamiGraphics.Black, point, (lengthPercent * 100).ToNumberString() + "%");
            }
        }

        /// <summary>
        /// A full light gray disk is drawn and its center covered with the background color, giving
        /// the empty ring shown before any slices.
        /// </summary>
        private void Initialize()
        {
            _graphics.FillEllipse(ChamiGraphics.LightGray, _outer);

            DrawBoundaries();
        }

        private void DrawBoundaries()
        {
            // FillPie fills wedges all the way to the center, so the inner disk is painted again
            // with the background color after the slices to restore the hole.
            _graphics.FillEllipse(ChamiGraphics.Background, _inner);
        }
    }
}
