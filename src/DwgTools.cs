using Teigha.Colors;
using Teigha.DatabaseServices;

namespace ExportDWG
{
    /// <summary>
    /// Creates and finds the drawing's linetypes, text styles, dimension styles and layers. Each
    /// Create... returns the record's ObjectId; where the drawing already holds one of that name,
    /// that one, as it is.
    /// </summary>
    public static class DwgTools
    {
        public static ObjectId CreateLinetype(Database Dbase, string name, string description, bool isScaledToFit, int numDashes, double patternLength)
        {
            using (LinetypeTable table = Dbase.LinetypeTableId.GetObject(OpenMode.ForWrite) as LinetypeTable)
            {
                if (table.Has(name))
                {
                    return table[name];
                }
                LinetypeTableRecord ltr = new LinetypeTableRecord();
                ltr.Name = name;
                ltr.AsciiDescription = description;
                ltr.IsScaledToFit = isScaledToFit;
                ltr.NumDashes = numDashes;
                ltr.PatternLength = patternLength;
                // The pattern "__ ": a dash of two thirds of the pattern length, then a gap of one third.
                ltr.SetDashLengthAt(0, patternLength * 2 / 3);
                ltr.SetDashLengthAt(1, -patternLength / 3);
                return table.Add(ltr);
            }
        }

        /// <summary>
        /// A DWG text style keeps the height (TextSize) and the width factor (XScale); the width
        /// is what those two give.
        /// </summary>
        public static ObjectId CreateStyle(Database Dbase, string name, string fileName, string bigFontFileName, double textSize, double width, double obliquingAngle, double xScale, bool isVertical)
        {
            using (TextStyleTable table = Dbase.TextStyleTableId.GetObject(OpenMode.ForWrite) as TextStyleTable)
            {
                if (table.Has(name))
                {
                    return table[name];
                }
                TextStyleTableRecord tsr = new TextStyleTableRecord();
                tsr.Name = name;
                tsr.FileName = fileName;
                tsr.BigFontFileName = bigFontFileName;
                tsr.TextSize = textSize;
                tsr.XScale = xScale;
                tsr.ObliquingAngle = obliquingAngle;
                tsr.IsVertical = isVertical;
                return table.Add(tsr);
            }
        }

        public static ObjectId CreateDimStyle(Database Dbase, string name, ObjectId textStyleId, Color color)
        {
            using (DimStyleTable table = Dbase.DimStyleTableId.GetObject(OpenMode.ForWrite) as DimStyleTable)
            {
                if (table.Has(name))
                {
                    return table[name];
                }
                DimStyleTableRecord dsr = new DimStyleTableRecord();
                dsr.Name = name;
                dsr.Dimtxsty = textStyleId;
                dsr.Dimclrd = color;
                dsr.Dimclre = color;
                dsr.Dimclrt = color;
                return table.Add(dsr);
            }
        }

        /// <summary>
        /// The layer's linetype is linetypeId where it is not Null, else the drawing's linetype
        /// named linetypeName, else Continuous.
        /// </summary>
        public static ObjectId CreateLayer(Database Dbase, string name, Color color, ObjectId linetypeId, LineWeight lineWeight, bool isPlottable, string linetypeName)
        {
            using (LayerTable table = Dbase.LayerTableId.GetObject(OpenMode.ForWrite) as LayerTable)
            {
                if (table.Has(name))
                {
                    return table[name];
                }
                if (linetypeId.IsNull)
                {
                    using (LinetypeTable ltTable = Dbase.LinetypeTableId.GetObject(OpenMode.ForRead) as LinetypeTable)
                    {
                        linetypeId = ltTable[ltTable.Has(linetypeName) ? linetypeName : "Continuous"];
                    }
                }
                LayerTableRecord ltr = new LayerTableRecord();
                ltr.Name = name;
                ltr.Color = color;
                ltr.LinetypeObjectId = linetypeId;
                ltr.LineWeight = lineWeight;
                ltr.IsPlottable = isPlottable;
                return table.Add(ltr);
            }
        }

        public static ObjectId GetLayer(Database Dbase, string name)
        {
            return Find(Dbase.LayerTableId, name);
        }

        public static ObjectId GetTextStyle(Database Dbase, string name)
        {
            return Find(Dbase.TextStyleTableId, name);
        }

        public static ObjectId GetDimStyle(Database Dbase, string name)
        {
            return Find(Dbase.DimStyleTableId, name);
        }

        private static ObjectId Find(ObjectId tableId, string name)
        {
            using (SymbolTable table = tableId.GetObject(OpenMode.ForRead) as SymbolTable)
            {
                return table.Has(name) ? table[name] : ObjectId.Null;
            }
        }
    }
}
