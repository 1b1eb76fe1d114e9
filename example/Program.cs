// The host's part of an export: a model with a small floor, handed to the plug-in.
using System.Drawing;
using EBCore;
using ExportDWG;
using GuiDB;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            EBDB db = new EBDB();
            // Each collection initializer such as pen = { ... } adds its item to the list that the
            // new object already holds, so each of these two styles ends up with exactly one Pen.
            db.LineStyleManage.LineStyleInfoList.Add(new GuiLineStyle { ExportName = "BEAM", pen = { new Pen(Color.Red) }, LineWidth = 0.25, StyleIndex = 1, IfPrint = true });
            db.LineStyleManage.LineStyleInfoList.Add(new GuiLineStyle { ExportName = "COLUMN", pen = { new Pen(Color.Yellow) }, LineWidth = 0.5, StyleIndex = 0, IfPrint = true });
            // The floor parts and elements below all go into the one GuiView that db.ActivView2D
            // already holds, which is also the only view this model has.
            GuiView view = db.ActivView2D.GView;
            view.ViewName = "1F";
            view.ViewScale = ViewScaleType.VScale1d100;
            // All coordinates share one unit: the beam runs 6000 along X, the column's two lines
            // are two sides of a 400 by 400 square centred on the origin, and the wall lies 3000
            // above the beam.
            view.GFloor.GBeams.Add(new GuiBeam { Lines = { Line(0, 0, 6000, 0, 0) } });
            view.GFloor.GColumns.Add(new GuiColumn { Lines = { Line(-200, -200, 200, -200, 1), Line(200, -200, 200, 200, 1) } });
            view.GFloor.GWalls.Add(new GuiWall { Lines = { Line(0, 3000, 6000, 3000, 1) } });
            // The dimension's control points are the beam's two ends and a point 800 below its
            // middle, and its one line runs at that height across the full 6000.
            view.GElements.Add(new GuiDim { ConPts = { new DbPt(0, 0), new DbPt(6000, 0), new DbPt(3000, -800) }, Lines = { Line(0, -800, 6000, -800, 0) } });
            // Two uprights 1000 apart, joined by a line at height 400, with one text placed at
            // (1500, 500), midway between them.
            view.GElements.Add(new SubReinStr_B
            {
                Lines = { Line(1000, 0, 1000, 500, 0), Line(2000, 0, 2000, 500, 0), Line(1000, 400, 2000, 400, 0) },
                Texts = { new DbText { Pt = new DbPt(1500, 500), HorAlign = 1, TextStr = "C8@200" } }
            });
            // args[0] must be present, or this throws IndexOutOfRangeException; the model reaches
            // the exporter only after every part above is added.
            new DwgExporter(args[0]).DoExport(db);
        }

        /// <summary>
        /// Builds a DbLine from (x1, y1) to (x2, y2); only ptSt, ptEnd and penIndex are set.
        /// </summary>
        static DbLine Line(double x1, double y1, double x2, double y2, int penIndex)
        {
            return new DbLine { ptSt = new DbPt(x1, y1), ptEnd = new DbPt(x2, y2), penIndex = penIndex };
        }
    }
}
