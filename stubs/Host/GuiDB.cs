// Stand-in for the host CAD program's GuiDB, which can't be had here: its line styles, views and
// drawing elements as plain data, with only the members that the plug-in reads.
using System.Collections.Generic;
using System.Drawing;

namespace GuiDB
{
    public class GuiLineStyleManage
    {
        public List<GuiLineStyle> LineStyleInfoList = new List<GuiLineStyle>();
    }

    public class GuiLineStyle
    {
        public List<Pen> pen = new List<Pen>();
        public double LineWidth;
        public int StyleIndex;
        public string ExportName;
        public bool IfPrint;
    }

    public class GuiTextStyleManage
    {
    }

    public enum ViewScaleType
    {
        VScale1d10,
        VScale1d25,
        VScale1d50,
        VScale1d100,
        VScale1d125,
        VScale1d150,
        VScale1d200,
        VScale1d250
    }

    public class GuiView
    {
        public GuiFloor GFloor = new GuiFloor();
        public string ViewName;
        public List<DbElement> GElements = new List<DbElement>();
        public ViewScaleType ViewScale;
    }

    public class GuiFloor
    {
        public List<GuiBeam> GBeams = new List<GuiBeam>();
        public List<GuiColumn> GColumns = new List<GuiColumn>();
        public List<GuiWall> GWalls = new List<GuiWall>();
    }

    public class DbElement
    {
        public List<DbPt> ConPts = new List<DbPt>();
        public List<DbLine> Lines = new List<DbLine>();
        public List<DbCircle> Circles = new List<DbCircle>();
        public List<DbText> Texts = new List<DbText>();
    }

    public class GuiBeam : DbElement
    {
    }

    public class GuiColumn : DbElement
    {
    }

    public class GuiWall : DbElement
    {
    }

    public class GuiDim : DbElement
    {
    }

    public class FocusReinStr_B : DbElement
    {
    }

    public class SubReinStr_B : DbElement
    {
    }

    public class AddReinStr_B : DbElement
    {
    }

    public class TopReinStr_B : DbElement
    {
    }

    public class BotReinStr_B : DbElement
    {
    }

    public class DbPt
    {
        public double X;
        public double Y;

        public DbPt(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public class DbLine
    {
        public DbPt ptSt;
        public DbPt ptEnd;
        public int penIndex;

        public DbPt ptMid
        {
            get { return new DbPt((ptSt.X + ptEnd.X) / 2, (ptSt.Y + ptEnd.Y) / 2); }
        }
    }

    public class DbCircle
    {
        public DbPt CPt;
        public double Dia;
        public int penIndex;
    }

    public class DbText
    {
        public double Ang;
        public DbPt Pt;
        public int HorAlign;
        public int VerAlign;
        public string TextStr;
        public int TypeIndex;
        public DbTextRec TextRec;
    }

    // A label's record: Line_D is its leader line.
    public class DbTextRec
    {
        public DbLine Line_D;
    }
}
