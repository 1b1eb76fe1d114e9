/*
 * Drives DwgExporter end to end against models built in code. Most tests fill an EBDB and call
 * Export, which stores the console output in the console field and reads the written drawing back
 * as lines. Find then picks out records, and the test compares their exact cells. Model names line
 * style i as Pi, so a pen index maps straight to an expected layer name. The static constructor
 * points the registry at a fresh temp folder before any export, and Dispose deletes the per-test
 * output file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EBCore;
using GuiDB;
using Teigha.DatabaseServices;
using Xunit;

namespace ExportDWG.Tests
{
    // Each test exports a made-up model the way the host does, then reads back the drawing that
    // the SDK's stand-in wrote: a line a record or entity, its kind, then key=value cells.
    public class DwgExporterTests : IDisposable
    {
        // Mono keeps its registry in this folder and reads the variable once a process.
        static readonly string registry = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        /// <summary>
        /// Runs once, before the first instance is built, so the variable is set before any export
        /// touches the registry. The folder stays empty until the dialog test copies keys into it.
        /// </summary>
        static DwgExporterTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
        }

        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own output file name.
        /// </summary>
        readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
        /// <summary>
        /// Holds whatever the last Export printed; the progress, dimension-total and text-height
        /// checks read it.
        /// </summary>
        string console;

        public void Dispose()
        {
            // File.Delete does not throw when the file is missing, which is the case after the
            // dialog test.
            File.Delete(path);
        }

        static GuiLineStyle Style(string name, double width = 0.25, int styleIndex = 0, bool ifPrint = true)
        {
            // The collection initializer adds one red pen to the existing pen list; that red shows
            // up as color=ByColor:255,0,0 on the layer.
            return new GuiLineStyle { ExportName = name, pen = { new Pen(Color.Red) }, LineWidth = width, StyleIndex = styleIndex, IfPrint = ifPrint };
        }

        // A model with line styles P0, P1, ...
        static EBDB Model(int styles)
        {
            EBDB db = new EBDB();
            for (int i = 0; i < styles; i++)
            {
                // Index i gets the name Pi, so a line with penIndex 2 is expected on layer=P2.
                db.LineStyleManage.LineStyleInfoList.Add(Style("P" + i));
            }
            return db;
        }

        static DbLine Line(double x1, double y1, double x2, double y2, int penIndex = 0)
        {
            return new DbLine { ptSt = new DbPt(x1, y1), ptEnd = new DbPt(x2, y2), penIndex = penIndex };
        }

        string Run(Action export)
        {
            StringWriter output = new StringWriter();
            TextWriter saved = Console.Out;
            Console.SetOut(output);
            try
            {
                export();
            }
            finally
            {
                // Restored in finally so that an export which throws cannot leave later output
                // going into this buffer.
                Console.SetOut(saved);
            }
            return output.ToString();
        }

        string[] Export(EBDB db, Database template = null)
        {
            // With no template given, a blank Database is passed in.
            console = Run(() => new DwgExporter(path).DoExport(db, template ?? new Database(false, false)));
            return File.ReadAllLines(path);
        }

        static List<string> Find(string[] drawing, string kind, params string[] cells)
        {
            // Requiring the kind followed by a tab keeps Line from matching LinetypeTableRecord.
            // Each wanted cell must equal a whole tab-separated cell, in any order, and matches
            // keep file order.
            return drawing.Where(line => line.StartsWith(kind + "\t") && cells.All(line.Split('\t').Contains)).ToList();
        }

        [Fact]
        public void ExportsBeamsColumnsAndWallsAsLinesOnTheirPensLayers()
        {
            EBDB db = Model(3);
            GuiFloor floor = db.ActivView2D.GView.GFloor;
            floor.GBeams.Add(new GuiBeam { Lines = { Line(0, 0, 6000, 0, 0) } });
            floor.GColumns.Add(new GuiColumn { Lines = { Line(0, 0, 0, 300, 1) } });
            floor.GWalls.Add(new GuiWall { Lines = { Line(0, 3000, 6000, 3000, 2) } });
            string[] drawing = Export(db);
            Assert.Equal("AC1800", drawing[0]);
            // One line per member, in beam, column, wall order, each on the layer of its pen: 0 to
            // P0, 1 to P1, 2 to P2.
            Assert.Equal(new[] { "Line\tlayer=P0\tstart=(0,0,0)\tend=(6000,0,0)", "Line\tlayer=P1\tstart=(0,0,0)\tend=(0,300,0)", "Line\tlayer=P2\tstart=(0,3000,0)\tend=(6000,3000,0)" }, Find(drawing, "Line"));
            // The test expects exactly these six percentages, in this order.
            Assert.Equal(new[] { "10", "30", "50", "70", "90", "100" }, Regex.Matches(console, @"progress (\d+)%").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void SetsUpLinetypesTextStylesAndTheDimensionStyle()
        {
            string[] drawing = Export(Model(1));
            // Pattern length is the sum of the dash magnitudes: 12.7 plus 6.35 gives 19.05.
            // DASHED2 is half of that, 9.525, and DASHEDX2 is double, 38.1.
            Assert.Single(Find(drawing, "LinetypeTableRecord", "name=DASHED", "patternLength=19.05", "dashes=12.7,-6.35"));
            Assert.Single(Find(drawing, "LinetypeTableRecord", "name=DASHED2", "patternLength=9.525"));
            Assert.Single(Find(drawing, "LinetypeTableRecord", "name=DASHEDX2", "patternLength=38.1"));
            Assert.Single(Find(drawing, "TextStyleTableRecord", "name=S_3", "textSize=450", "xScale=0.7", "fileName=hz.shx", "bigFontFileName=xnt13.shx"));
            Assert.Single(Find(drawing, "TextStyleTableRecord", "name=S_5", "textSize=600", "xScale=0.7"));
            Assert.Single(Find(drawing, "TextStyleTableRecord", "name=S_7", "textSize=700", "xScale=0.7"));
            Assert.Single(Find(drawing, "DimStyleTableRecord", "name=ESB-100-100", "textStyle=S_3", "dimLineColor=ByAci:7", "extLineColor=ByAci:7", "textColor=ByAci:7"));
        }

        [Fact]
        public void MakesALayerOfEachLineStyle()
        {
            EBDB db = new EBDB();
            db.LineStyleManage.LineStyleInfoList.AddRange(new[] { Style("A"), Style("B", 0.22, 0, false), Style("C", 0.25, 3), Style("D", 0.5, 4) });
            // A template that already holds the DASHED linetype, as the host's does.
            Database template = new Database(false, false);
            // Called on the template before export so that DASHED already exists when the layers
            // are made.
            new DwgExporter(path).InitialLineTypes(template);
            string[] drawing = Export(db, template);
            Assert.Single(Find(drawing, "LayerTableRecord", "name=A", "color=ByColor:255,0,0", "linetype=Continuous", "lineweight=LineWeight025", "plottable=True"));
            Assert.Single(Find(drawing, "LayerTableRecord", "name=B", "lineweight=LineWeight000", "plottable=False"));
            // C has the same width as A but style index 3, and expects DASHED and LineWeight020.
            // D, with index 4, stays Continuous, and width 0.5 gives LineWeight040. B, with width
            // 0.22 and IfPrint false, gives LineWeight000 and plottable=False.
            Assert.Single(Find(drawing, "LayerTableRecord", "name=C", "linetype=DASHED", "lineweight=LineWeight020"));
            Assert.Single(Find(drawing, "LayerTableRecord", "name=D", "linetype=Continuous", "lineweight=LineWeight040"));
        }

        [Fact]
        public void FallsBackToLayerZeroForAPenWithoutALayer()
        {
            EBDB db = Model(1);
            // A style with no pen, so pen index 1 gets no layer.
            db.LineStyleManage.LineStyleInfoList.Add(new GuiLineStyle { ExportName = "NOPEN" });
            // Pen 1 has a style but no layer, and pen 7 has no style at all; both lines are
            // expected on layer 0.
            db.ActivView2D.GView.GFloor.GBeams.Add(new GuiBeam { Lines = { Line(0, 0, 1, 0, 1), Line(0, 0, 2, 0, 7) } });
            string[] drawing = Export(db);
            Assert.Empty(Find(drawing, "LayerTableRecord", "name=NOPEN"));
            Assert.Equal(2, Find(drawing, "Line", "layer=0").Count);
        }

        [Fact]
        public void ExportsDimensionsAndReportsTheirTotalOnce()
        {
            EBDB db = Model(2);
            List<DbElement> elements = db.ActivView2D.GView.GElements;
            // The three ConPts become the two extension-line points and the dimension-line point.
            // The expected layer is P1, matching this dim's line pen.
            elements.Add(new GuiDim { ConPts = { new DbPt(0, 0), new DbPt(6000, 0), new DbPt(3000, -800) }, Lines = { Line(0, -800, 6000, -800, 1) } });
            // A plain, empty element that must add neither an entity nor a count to the total.
            elements.Add(new DbElement());
            elements.Add(new GuiDim { ConPts = { new DbPt(0, 0), new DbPt(0, 3000), new DbPt(-800, 1500) }, Lines = { Line(-800, 0, -800, 3000, 0) } });
            string[] drawing = Export(db);
            Assert.Single(Find(drawing, "AlignedDimension", "layer=P1", "xLine1=(0,0,0)", "xLine2=(6000,0,0)", "dimLine=(3000,-800,0)", "style=ESB-100-100"));
            Assert.Equal(2, Find(drawing, "AlignedDimension").Count);
            // A dim's own lines are not written as Line entities.
            Assert.Empty(Find(drawing, "Line"));
            // The total message is expected once and carries 2, so the empty element is not
            // counted.
            Assert.Equal(new[] { "共计2个标注" }, Regex.Matches(console, @"共计\d+个标注").Cast<Match>().Select(m => m.Value));
        }

        [Fact]
        public void ExportsRebarAsADimensionAndOtherElementsAsLinesAndCircles()
        {
            EBDB db = Model(2);
            List<DbElement> elements = db.ActivView2D.GView.GElements;
            // Two vertical bars and a crossbar. The expected dimension runs between the tops of
            // the verticals, (0,500) and (1000,500), has its line at (500,400), and uses a single
            // space as its text.
            elements.Add(new SubReinStr_B { Lines = { Line(0, 0, 0, 500, 1), Line(1000, 0, 1000, 500), Line(0, 400, 1000, 400) }, Circles = { new DbCircle { CPt = new DbPt(500, 400), Dia = 8, penIndex = 1 } } });
            // Unlike the SubReinStr_B lines, these come out as plain Line entities.
            elements.Add(new TopReinStr_B { Lines = { Line(0, 0, 10, 0, 1) } });
            string[] drawing = Export(db);
            Assert.Equal(new[] { "AlignedDimension\tlayer=P1\txLine1=(0,500,0)\txLine2=(1000,500,0)\tdimLine=(500,400,0)\tstyle=ESB-100-100\ttext= " }, Find(drawing, "AlignedDimension"));
            Assert.Equal(new[] { "Line\tlayer=P1\tstart=(0,0,0)\tend=(10,0,0)" }, Find(drawing, "Line"));
            Assert.Equal(new[] { "Circle\tlayer=P1\tcenter=(500,400,0)\tdiameter=8" }, Find(drawing, "Circle"));
        }

        [Fact]
        public void ExportsTextsWithTheirJustificationRotationAndHeight()
        {
            EBDB db = Model(1);
            GuiView view = db.ActivView2D.GView;
            view.ViewScale = ViewScaleType.VScale1d50;
            view.GElements.Add(new DbElement { Texts = { new DbText { Pt = new DbPt(1000, 2000), HorAlign = 1, TextStr = "L" }, new DbText { Pt = new DbPt(1000, 2000), Ang = 30, VerAlign = 1, TextStr = "T" } } });
            string[] drawing = Export(db);
            // At 1:50 the expected height is 187.5. HorAlign 1 gives MiddleLeft and moves the
            // alignment point from (1000,2000) to (1050,2055).
            Assert.Single(Find(drawing, "DBText", "layer=0", "justify=MiddleLeft", "alignmentPoint=(1050,2055,0)", "text=L", "height=187.5", "widthFactor=0.65", "style=S_3", "annotative=False"));
            // Ang is in degrees and comes out negated in radians: 30 becomes -π/6, about -0.5236.
            // VerAlign 1 gives TopCenter and leaves the point unmoved.
            Assert.Single(Find(drawing, "DBText", "justify=TopCenter", "alignmentPoint=(1000,2000,0)", "rotation=-0.523598775598299", "text=T"));
            // An enum value with no named scale; the expected height doubles to 375.
            view.ViewScale = (ViewScaleType)99;
            Assert.Equal(2, Find(Export(db), "DBText", "height=375").Count);
        }

        [Fact]
        public void PutsRebarLabelsOnTheirPenLayersWithTheLeaderLine()
        {
            // 21 styles, so that layers P16 to P20 exist.
            EBDB db = Model(21);
            DbElement[] rebars = { new FocusReinStr_B(), new SubReinStr_B { Lines = { Line(0, 0, 0, 1), Line(1, 0, 1, 1), Line(0, 1, 1, 1) } }, new AddReinStr_B(), new TopReinStr_B(), new BotReinStr_B() };
            foreach (DbElement rebar in rebars)
            {
                rebar.Texts.Add(new DbText { Pt = new DbPt(0, 0), TextStr = rebar.GetType().Name });
            }
            // Only the first label gets TypeIndex 9 and a leader from (0,0) to (100,100).
            rebars[0].Texts[0].TypeIndex = 9;
            rebars[0].Texts[0].TextRec = new DbTextRec { Line_D = Line(0, 0, 100, 100) };
            db.ActivView2D.GView.GElements.AddRange(rebars);
            string[] drawing = Export(db);
            // The labels are expected on P16 through P20, in the same order as the rebar kinds in
            // the array.
            Assert.Equal(new[] { "P16", "P17", "P18", "P19", "P20" }, Find(drawing, "DBText").Select(line => Regex.Match(line, "layer=([^\t]*)").Groups[1].Value));
            // The leader is the only Line, and it sits on P19 rather than on its label's P16. The
            // SubReinStr_B lines form a dimension instead.
            Assert.Equal(new[] { "Line\tlayer=P19\tstart=(0,0,0)\tend=(100,100,0)" }, Find(drawing, "Line"));
        }

        [Fact]
        public void EndsInTheDialogWithNoFileWithoutTheRegistryKeyOrTheActivation()
        {
            EBDB db = Model(1);
            // First run: the registry folder is still empty, and DoExport is called without a
            // template.
            string noKey = Run(() => new DwgExporter(path).DoExport(db));
            // The host's installer writes the key: here the stand-in's under stubs/registry.
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                // Keeps each file's path relative to the shipped folder, so the key tree is
                // rebuilt under the temp registry.
                string target = registry + file.Substring(shipped.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            string refused = Run(() => new DwgExporter(path).DoExport(db));
            // Removed before the asserts run, so the key does not outlive this test.
            Directory.Delete(registry, true);
            // Without the key, the output starts with dialog 11 and carries no activation message.
            Assert.StartsWith("dialog: 11 ", noKey);
            Assert.DoesNotContain("not activated", noKey);
            Assert.Equal("dialog: 11 The ODA Drawings SDK is not activated: this stand-in verifies no activation.", refused.Trim());
            // Neither run leaves a drawing behind.
            Assert.False(File.Exists(path));
        }
    }
}
