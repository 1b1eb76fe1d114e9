// Stand-in for the ODA Drawings SDK's symbol tables and their records (Teigha.DatabaseServices):
// plain data in memory, with only the members that the project calls.
using System.Collections.Generic;
using Teigha.Colors;

namespace Teigha.DatabaseServices
{
    /// <summary>
    /// The SDK's LineWeight also has ByLayer, ByBlock and ByLineWeightDefault, which this stub
    /// lacks, so a layer's line weight here defaults to LineWeight000.
    /// </summary>
    public enum LineWeight
    {
        LineWeight000 = 0,
        LineWeight005 = 5,
        LineWeight009 = 9,
        LineWeight013 = 13,
        LineWeight015 = 15,
        LineWeight018 = 18,
        LineWeight020 = 20,
        LineWeight025 = 25,
        LineWeight030 = 30,
        LineWeight035 = 35,
        LineWeight040 = 40,
        LineWeight050 = 50,
        LineWeight053 = 53,
        LineWeight060 = 60,
        LineWeight070 = 70,
        LineWeight080 = 80,
        LineWeight090 = 90,
        LineWeight100 = 100,
        LineWeight106 = 106,
        LineWeight120 = 120,
        LineWeight140 = 140,
        LineWeight158 = 158,
        LineWeight200 = 200,
        LineWeight211 = 211
    }

    public abstract class SymbolTable : DBObject
    {
        internal readonly List<SymbolTableRecord> Records = new List<SymbolTableRecord>();

        public ObjectId this[string name]
        {
            get { return new ObjectId(Find(name) ?? throw new KeyNotFoundException(name)); }
        }

        public bool Has(string name)
        {
            return Find(name) != null;
        }

        /// <summary>
        /// A name already in the table is added again without any check, unlike the SDK, which
        /// rejects a duplicate record name; so callers must call Has first, as DwgTools does.
        /// </summary>
        public ObjectId Add(SymbolTableRecord record)
        {
            Records.Add(record);
            return new ObjectId(record);
        }

        // A drawing's names are not case-sensitive.
        SymbolTableRecord Find(string name)
        {
            return Records.Find(r => string.Equals(r.Name, name, System.StringComparison.OrdinalIgnoreCase));
        }
    }

    public class BlockTable : SymbolTable
    {
    }

    public class LayerTable : SymbolTable
    {
    }

    public class LinetypeTable : SymbolTable
    {
    }

    public class TextStyleTable : SymbolTable
    {
    }

    public class DimStyleTable : SymbolTable
    {
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }

        internal override void Write(Row row)
        {
            row.Set("name", Name);
        }
    }

    public class BlockTableRecord : SymbolTableRecord
    {
        public const string ModelSpace = "*Model_Space";
        internal readonly List<Entity> Entities = new List<Entity>();
        internal Database Database;

        public ObjectId AppendEntity(Entity entity)
        {
            if (entity.LayerId.IsNull)
                entity.LayerId = ((LayerTable)Database.LayerTableId.GetObject(OpenMode.ForRead))["0"];
            Entities.Add(entity);
            return new ObjectId(entity);
        }
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        public ObjectId LinetypeObjectId { get; set; }
        public LineWeight LineWeight { get; set; }
        public bool IsPlottable { get; set; } = true;

        internal override void Write(Row row)
        {
            base.Write(row);
            row.Set("color", Color);
            row.Set("linetype", LinetypeObjectId);
            row.Set("lineweight", LineWeight);
            row.Set("plottable", IsPlottable);
        }

        internal override void Read(Row row, Database db)
        {
            Color = row.Color("color");
            LinetypeObjectId = row.Id(db.LinetypeTableId, "linetype");
            LineWeight = row.Enum<LineWeight>("lineweight");
            IsPlottable = row.Flag("plottable");
        }
    }

    public class LinetypeTableRecord : SymbolTableRecord
    {
        double[] dashes = new double[0];

        public string AsciiDescription { get; set; }
        public bool IsScaledToFit { get; set; }
        public double PatternLength { get; set; }

        public int NumDashes
        {
            get { return dashes.Length; }
            set { System.Array.Resize(ref dashes, value); }
        }

        public void SetDashLengthAt(int index, double value)
        {
            dashes[index] = value;
        }

        internal override void Write(Row row)
        {
            base.Write(row);
            row.Set("description", AsciiDescription);
            row.Set("scaledToFit", IsScaledToFit);
            row.Set("patternLength", PatternLength);
            row.Set("dashes", dashes);
        }

        internal override void Read(Row row, Database db)
        {
            AsciiDescription = row.Get("description");
            IsScaledToFit = row.Flag("scaledToFit");
            PatternLength = row.Number("patternLength");
            dashes = row.Numbers("dashes");
        }
    }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        public string FileName { get; set; }
        public string BigFontFileName { get; set; }
        public double TextSize { get; set; }
        public double XScale { get; set; } = 1.0;
        public double ObliquingAngle { get; set; }
        public bool IsVertical { get; set; }

        internal override void Write(Row row)
        {
            base.Write(row);
            row.Set("fileName", FileName);
            row.Set("bigFontFileName", BigFontFileName);
            row.Set("textSize", TextSize);
            row.Set("xScale", XScale);
            row.Set("obliquingAngle", ObliquingAngle);
            row.Set("vertical", IsVertical);
        }

        internal override void Read(Row row, Database db)
        {
            FileName = row.Get("fileName");
            BigFontFileName = row.Get("bigFontFileName");
            TextSize = row.Number("textSize");
            XScale = row.Number("xScale");
            ObliquingAngle = row.Number("obliquingAngle");
            IsVertical = row.Flag("vertical");
        }
    }

    public class DimStyleTableRecord : SymbolTableRecord
    {
        public ObjectId Dimtxsty { get; set; }
        public Color Dimclrd { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 0);
        public Color Dimclre { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 0);
        public Color Dimclrt { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 0);

        internal override void Write(Row row)
        {
            base.Write(row);
            row.Set("textStyle", Dimtxsty);
            row.Set("dimLineColor", Dimclrd);
            row.Set("extLineColor", Dimclre);
            row.Set("textColor", Dimclrt);
        }

        internal override void Read(Row row, Database db)
        {
            Dimtxsty = row.Id(db.TextStyleTableId, "textStyle");
            Dimclrd = row.Color("dimLineColor");
            Dimclre = row.Color("extLineColor");
            Dimclrt = row.Color("textColor");
        }
    }
}
